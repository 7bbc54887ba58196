<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="brokerageScheme.aspx.cs" Inherits="Connect_DotNet.eKYC.brokerageScheme" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Brokerage</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="schemeForm" runat="server">
            <div id="schemesGrid" runat="server"></div>
            <div id="selectedSchemeName" runat="server"></div>
            <input type="hidden" id="hdnSelectedScheme" runat="server" />
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />

    </form>
<script>
document.addEventListener('change', function (e) { if (e.target.name === 'scheme') { byId('hdnSelectedScheme').value = e.target.value; byId('selectedSchemeName').textContent = e.target.value; } });
</script>
</body>
</html>
