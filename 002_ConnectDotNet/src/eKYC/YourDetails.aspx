<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="YourDetails.aspx.cs" Inherits="Connect_DotNet.eKYC.YourDetails" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Your Details</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <input type="text" id="txtFirstName" runat="server" />
                <input type="text" id="txtMiddleName" runat="server" />
                <input type="text" id="txtLastName" runat="server" />
                <asp:DropDownList ID="cmbDependancy" runat="server"></asp:DropDownList>
                <input type="text" id="txtEmail" runat="server" />
                <input type="hidden" id="hdnBtnEmailVerificationClicked" runat="server" />
                <button type="button" id="btnSendEmailOTP" runat="server" onclick="document.getElementById('hdnBtnEmailVerificationClicked').value='Sent OTP';document.getElementById('btnEmailVerification').click();">Send OTP</button>
                <input type="text" id="txtEmailOTP" runat="server" style="display:none" />
                <div id="divResendValidate" runat="server" style="display:none">
                    <input type="button" value="Validate OTP" onclick="document.getElementById('hdnBtnEmailVerificationClicked').value='Validate OTP';document.getElementById('btnEmailVerification').click();" />
                </div>
                <small id="smMsg" runat="server"></small>
                <span id="spanDebugOTP" runat="server" style="display:none"></span>
                <asp:Button ID="btnEmailVerification" runat="server" OnClick="btnEmailVerification_Click" style="display:none" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
