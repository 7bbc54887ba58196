<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Connect_DotNet.ReKYC.Login" %>
<!DOCTYPE html>
<html><head runat="server"><title>Login</title><script src="../Scripts/crypto-js.js"></script><script src="../Scripts/views.js"></script><script>var otpSent = false; function simulateCredentialValidation() { otpSent = true; }</script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divMain" runat="server">
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClicked" runat="server" Text="btnContinueClicked" OnClick="btnContinueClicked_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<input type="hidden" id="hdnPassword" runat="server" />
<input type="text" id="txtUserId" runat="server" />
<div id="divPassword" runat="server">
<input type="password" id="txtPassword" runat="server" />
</div>
<span id="spanMobileNumber" runat="server"></span>
<span id="spanEmailId" runat="server"></span>
<input type="text" id="txtOTP" runat="server" />
<span id="spanDebugOTP" runat="server"></span>
</div>
<div id="divErrorMsg" runat="server">
<span id="spanError" runat="server"></span>
</div>
</form>
<script>
// the UCC/PAN (and password) first, then the OTP sent: the flag and the password ciphered as CryptoJsAes reads it
if (otpSent) {   // simulateCredentialValidation() ran: the OTP was sent
    var r = document.createElement('button'); r.type = 'button'; r.id = 'btnResendOTP'; r.textContent = 'Resend OTP';
    byId('txtOTP').parentNode.insertBefore(r, byId('txtOTP').nextSibling);
}
var resend = false;
onClick('btnResendOTP', function () { resend = true; byId('btnContinueClicked').click(); });
byId('form1').addEventListener('submit', function () {
    byId('hdnBtnContinueClicked').value = resend ? 'reSend' : otpSent ? 'ValidateOTP' : 'Validating';
    if (!otpSent) byId('txtPassword').value = CryptoJS.AES.encrypt(byId('txtPassword').value || byId('hdnPassword').value, '<CRYPTOJS_AES_KEY>').toString();
});
</script>
</body></html>
