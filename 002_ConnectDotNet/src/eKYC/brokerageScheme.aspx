<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="brokerageScheme.aspx.cs" Inherits="Connect_DotNet.eKYC.brokerageScheme" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Brokerage</title>
</head>
<body>
    <form id="schemeForm" runat="server">
            <div id="schemesGrid" runat="server"></div>
            <div id="selectedSchemeName" runat="server"></div>
            <input type="hidden" id="hdnSelectedScheme" runat="server" />
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />

    </form>
</body>
</html>
