<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DigiLockerKYC.aspx.cs" Inherits="Connect_DotNet.ReKYC.DigiLockerKYC" %>
<!DOCTYPE html>
<html><head runat="server"><title>DigiLockerKYC</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<input type="hidden" id="hdnMsgModalOpen" runat="server" />
<input type="hidden" id="hdnDetailsModalOpen" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<span id="spanAadhaar" runat="server"></span>
<span id="spanPAN" runat="server"></span>
<span id="spanName" runat="server"></span>
<button type="button" id="btnContinue" runat="server">btnContinue</button>
<span id="spanBrokerName" runat="server"></span>
<div id="divAlertMsg" runat="server"></div>
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkCapturePhoto" runat="server">hlinkCapturePhoto</a>
<a id="hlinkIncomeProfile" runat="server">hlinkIncomeProfile</a>
<a id="hlinkTradingPreference" runat="server">hlinkTradingPreference</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
<div id="divAadhaarDetails" runat="server"></div>
<span id="aadhaarName" runat="server"></span>
<span id="aadhaarNumber" runat="server"></span>
<span id="aadhaarDOB" runat="server"></span>
<span id="aadhaarGender" runat="server"></span>
<span id="aadhaarAddress" runat="server"></span>
<img id="aadhaarPhoto" runat="server" alt="" />
<div id="divPANDetails" runat="server"></div>
<span id="panName" runat="server"></span>
<span id="panNumber" runat="server"></span>
<span id="panStatus" runat="server"></span>
<span id="panDOB" runat="server"></span>
<span id="panGender" runat="server"></span>
</form>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', byId('hdnDetailsModalOpen').value === 'Show' ? 'ConfirmDetails' : 'DigiLocker', 'btnContinueClick'); });
</script>
</body></html>
