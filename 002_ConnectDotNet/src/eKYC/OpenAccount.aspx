<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OpenAccount.aspx.cs" Inherits="Connect_DotNet.eKYC.OpenAccount" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Open Account</title>
    <script src="../Scripts/crypto-js.js"></script><script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divErrorMsg" runat="server" style="display:none"><span id="spanError" runat="server"></span></div>
        <div id="divMain" runat="server">
            <div><%= termsandconditionsHTML %></div>
            <asp:DropDownList ID="cmbDependancy" runat="server"></asp:DropDownList>
            <input type="text" id="txtMobile" runat="server" maxlength="10" />
            <input type="hidden" id="hdnBtnMobileVerificationClicked" runat="server" />
            <div id="divChkbxIagree" runat="server"><input type="checkbox" id="chkIagree" /> I agree</div>
            <div id="btnSendMobileOTP" runat="server"><input type="button" value="Send OTP" onclick="document.getElementById('hdnBtnMobileVerificationClicked').value='Sent OTP';document.getElementById('btnMobileVerification').click();" /></div>
            <input type="text" id="txtMobileOTP" runat="server" style="display:none" />
            <div id="divResendValidate" runat="server" style="display:none">
                <input type="button" value="Validate OTP" onclick="encryptOTP();document.getElementById('hdnBtnMobileVerificationClicked').value='Validate OTP';document.getElementById('btnMobileVerification').click();" />
            </div>
            <small id="smMsg" runat="server"></small>
            <span id="spanDebugOTP" runat="server" style="display:none"></span>
            <asp:Button ID="btnMobileVerification" runat="server" OnClick="btnMobileVerification_Click" style="display:none" />
        </div>
    </form>
<script>
// the OTP goes ciphered as CryptoJsAes reads it
function encryptOTP() { var o = byId('txtMobileOTP'); o.value = CryptoJS.AES.encrypt(o.value, 'YOUR_OTP_AES_KEY').toString(); }
</script>
</body>
</html>
