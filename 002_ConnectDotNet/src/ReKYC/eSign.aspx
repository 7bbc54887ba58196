<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="eSign.aspx.cs" Inherits="Connect_DotNet.ReKYC.eSign" %>
<!DOCTYPE html>
<html><head runat="server"><title>eSign</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<input type="hidden" id="hdnMsgModalOpen" runat="server" />
<div id="divReloadPage" runat="server"></div>
<div id="divMainModalContent" runat="server"></div>
<div id="divLoading" runat="server"></div>
<div id="divtermsandconditionsHTML" runat="server"></div>
<input type="hidden" id="hdnLatitude" runat="server" />
<input type="hidden" id="hdnLongitude" runat="server" />
<input type="hidden" id="hdnTimestamp" runat="server" />
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkDigiLocker" runat="server">hlinkDigiLocker</a>
<a id="hlinkManuallyProcessing" runat="server">hlinkManuallyProcessing</a>
<span id="spanManuallyProcessing" runat="server"></span>
<a id="hlinkCapturePhoto" runat="server">hlinkCapturePhoto</a>
<a id="hlinkIncomeProfile" runat="server">hlinkIncomeProfile</a>
<a id="hlinkTradingPreference" runat="server">hlinkTradingPreference</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
<p><button type="button" id="btnGenerate">Generate the application</button> <button type="button" id="btnPreview">Preview</button> <button type="button" id="btnESign">Continue to eSign</button></p>
</form>
<script>
fillLocation();
onClick('btnGenerate', function () { fillLocation(function () { postFlag('hdnBtnContinueClicked', '0', 'btnContinueClick'); }); });
onClick('btnPreview', function () { postFlag('hdnBtnContinueClicked', '1', 'btnContinueClick'); });
onClick('btnESign', function () { postFlag('hdnBtnContinueClicked', '2', 'btnContinueClick'); });
</script>
</body></html>
