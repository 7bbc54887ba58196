<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manuallyProcessing.aspx.cs" Inherits="Connect_DotNet.eKYC.manuallyProcessing" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Address</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <asp:DropDownList ID="cmbGender" runat="server"><asp:ListItem Value="M">Male</asp:ListItem><asp:ListItem Value="F">Female</asp:ListItem><asp:ListItem Value="O">Other</asp:ListItem></asp:DropDownList>
                <input type="text" id="txtNationality" runat="server" />
                <input type="text" id="txtAadhaar" runat="server" />
                <input type="text" id="txtAdd1" runat="server" />
                <input type="text" id="txtAdd2" runat="server" />
                <input type="text" id="txtAdd3" runat="server" />
                <input type="text" id="txtCity" runat="server" />
                <input type="text" id="txtPincode" runat="server" />
                <asp:DropDownList ID="cmbState" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbCountry" runat="server"></asp:DropDownList>
                <button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <span id="spanAadhaarUploadNotes" runat="server"></span>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
<script>
onClick('btnSaveContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body>
</html>
