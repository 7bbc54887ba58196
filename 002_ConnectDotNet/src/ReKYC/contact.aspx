<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="contact.aspx.cs" Inherits="Connect_DotNet.ReKYC.contact" %>
<!DOCTYPE html>
<html><head runat="server"><title>contact</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<span id="hFullName" runat="server"></span>
<span id="spanUCC" runat="server"></span>
<span id="spanDOB" runat="server"></span>
<span id="spanPan" runat="server"></span>
<span id="spanAadhaar" runat="server"></span>
<span id="spanMobile" runat="server"></span>
<span id="spanEmail" runat="server"></span>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnRequest" runat="server" Text="btnRequest" OnClick="btnRequest_Click" />
<input type="hidden" id="hdnBtnRequestClicked" runat="server" />
<div id="divMobile" runat="server"></div>
<input type="text" id="txtMobile" runat="server" />
<div id="divMobileNew" runat="server"></div>
<input type="text" id="txtMobileNew" runat="server" />
<asp:DropDownList ID="cmbMobileDependancy" runat="server"></asp:DropDownList>
<div id="divEmail" runat="server"></div>
<input type="text" id="txtEmail" runat="server" />
<div id="divEmailNew" runat="server"></div>
<input type="text" id="txtEmailNew" runat="server" />
<asp:DropDownList ID="cmbEmailDependancy" runat="server"></asp:DropDownList>
<div id="divButton" runat="server"></div>
<span id="smMsg" runat="server"></span>
<button type="button" id="btnSendOTP" runat="server">btnSendOTP</button>
<div id="divOTP" runat="server"></div>
<span id="msgOTPSentSuccessfully" runat="server"></span>
<input type="text" id="txtMobileOTP" runat="server" />
<input type="text" id="txtEmailOTP" runat="server" />
<button type="button" id="btnValidateOTP">Validate OTP</button>
<span id="spanDebugOTP" runat="server"></span>
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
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
</form>
<script>
onClick('btnSendOTP', function () { postFlag('hdnBtnRequestClicked', 'Sent OTP', 'btnRequest'); });
onClick('btnValidateOTP', function () { postFlag('hdnBtnRequestClicked', 'Validate OTP', 'btnRequest'); });
</script>
</body></html>
