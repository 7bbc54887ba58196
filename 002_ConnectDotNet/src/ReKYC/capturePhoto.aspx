<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="capturePhoto.aspx.cs" Inherits="Connect_DotNet.ReKYC.capturePhoto" %>
<!DOCTYPE html>
<html><head runat="server"><title>capturePhoto</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<div id="divCapturedPhoto" runat="server"></div>
<img id="capturedImage" runat="server" alt="" />
<span id="span1" runat="server"></span>
<button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
<div id="divAlertMsg" runat="server"></div>
<input type="hidden" id="hdnImage" runat="server" />
<input type="hidden" id="hdnActualWidth" runat="server" />
<input type="hidden" id="hdnActualHeight" runat="server" />
<input type="hidden" id="hdnActualAspectRatio" runat="server" />
<input type="hidden" id="hdnCaptureBoxWidth" runat="server" />
<img id="ImgAadhaar" runat="server" alt="" />
<img id="ImgLivePhotoCaptured" runat="server" alt="" />
<span id="hFullName" runat="server"></span>
<span id="spanDOB" runat="server"></span>
<span id="spanMobile" runat="server"></span>
<span id="spanEmail" runat="server"></span>
<span id="spanPermanentAddress" runat="server"></span>
<span id="spanCorrespondenceAddress" runat="server"></span>
<p><video id="videoCamera" width="320" autoplay playsinline muted></video> or a photo <input type="file" id="filePhoto" accept="image/*" /></p>
<p><button type="button" id="btnCapture">Capture</button> <button type="button" id="btnSendLink">Send the link to my mobile</button> <button type="button" id="btnDone">Continue</button></p>
</form>
<script>
startCamera('videoCamera').catch(function () { });
onClick('btnCapture', function () { takePicture('videoCamera', 'filePhoto', function () { postFlag('hdnBtnContinueClicked', 'Capture', 'btnContinueClick'); }); });
onClick('btnSendLink', function () { postFlag('hdnBtnContinueClicked', 'Send', 'btnContinueClick'); });
onClick('btnDone', function () { postFlag('hdnBtnContinueClicked', 'Done', 'btnContinueClick'); });
onClick('btnSaveContinue', function () { postFlag('hdnBtnContinueClicked', 'Save', 'btnContinueClick'); });
</script>
</body></html>
