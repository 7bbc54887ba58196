<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="takePhoto.aspx.cs" Inherits="Connect_DotNet.ReKYC.takePhoto" %>
<!DOCTYPE html>
<html><head runat="server"><title>takePhoto</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<img id="ImgAadhaar" runat="server" alt="" />
<img id="ImgLivePhotoCaptured" runat="server" alt="" />
<span id="btnSaveOnly" runat="server"></span>
<img id="capturedImage" runat="server" alt="" />
<div id="divCapturedPhoto" runat="server"></div>
<div id="divContinueNext" runat="server"></div>
<div id="divSaveButtons" runat="server"></div>
<span id="hFullName" runat="server"></span>
<input type="hidden" id="hdnActualAspectRatio" runat="server" />
<input type="hidden" id="hdnActualHeight" runat="server" />
<input type="hidden" id="hdnActualWidth" runat="server" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<input type="hidden" id="hdnImage" runat="server" />
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkDigiLocker" runat="server">hlinkDigiLocker</a>
<a id="hlinkIncomeProfile" runat="server">hlinkIncomeProfile</a>
<a id="hlinkManuallyProcessing" runat="server">hlinkManuallyProcessing</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkTradingPreference" runat="server">hlinkTradingPreference</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
<span id="spanAadhaar" runat="server"></span>
<span id="spanAddress" runat="server"></span>
<span id="spanDOB" runat="server"></span>
<span id="spanEmail" runat="server"></span>
<span id="spanManuallyProcessing" runat="server"></span>
<span id="spanMobile" runat="server"></span>
<span id="spanPAN" runat="server"></span>
<span id="spanUCC" runat="server"></span>
<p><video id="videoCamera" width="320" autoplay playsinline muted></video> or a photo <input type="file" id="filePhoto" accept="image/*" /></p>
<p><button type="button" id="btnCapture">Capture</button> <button type="button" id="btnReCapture">Capture again</button> <button type="button" id="btnSaveOnlyClick">Save only</button> <button type="button" id="btnSaveClick">Save and continue</button> <button type="button" id="btnSendLink">Send the link to my mobile</button> <button type="button" id="btnDone">Continue</button></p>
</form>
<script>
startCamera('videoCamera').catch(function () { });
onClick('btnCapture', function () { takePicture('videoCamera', 'filePhoto', function () { postFlag('hdnBtnContinueClicked', 'Capture', 'btnContinueClick'); }); });
onClick('btnReCapture', function () { postFlag('hdnBtnContinueClicked', 'ReCapture', 'btnContinueClick'); });
onClick('btnSaveOnlyClick', function () { postFlag('hdnBtnContinueClicked', 'SaveOnly', 'btnContinueClick'); });
onClick('btnSaveClick', function () { postFlag('hdnBtnContinueClicked', 'Save', 'btnContinueClick'); });
onClick('btnSendLink', function () { postFlag('hdnBtnContinueClicked', 'Send', 'btnContinueClick'); });
onClick('btnDone', function () { postFlag('hdnBtnContinueClicked', 'Done', 'btnContinueClick'); });
</script>
</body></html>
