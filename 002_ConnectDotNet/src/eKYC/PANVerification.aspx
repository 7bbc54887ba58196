<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PANVerification.2.aspx.cs" Inherits="Connect_DotNet.eKYC.PANVerification" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>PAN Verification</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <input type="text" id="txtPAN" runat="server" maxlength="10" />
                <input type="text" id="dtBirthdate" runat="server" placeholder="yyyy-MM-dd" />
                <input type="hidden" id="hdnBtnPANVerificationClicked" runat="server" />
                <button type="button" id="btnVerification" runat="server" onclick="document.getElementById('hdnBtnPANVerificationClicked').value='panVerification';document.getElementById('btnPANVerification').click();">Verify</button>
                <div id="divAlertMsg" runat="server"></div>
                <button type="button" id="btnContinue" runat="server" style="display:none" onclick="document.getElementById('hdnBtnPANVerificationClicked').value='panVerificationNext';document.getElementById('btnPANVerification').click();">Continue</button>
                <asp:Button ID="btnPANVerification" runat="server" OnClick="btnPANVerification_Click" style="display:none" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
