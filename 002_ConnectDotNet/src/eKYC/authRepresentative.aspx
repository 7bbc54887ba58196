<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="authRepresentative.aspx.cs" Inherits="Connect_DotNet.eKYC.authRepresentative" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Authorised Representative</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>No authorised representative</p>
        <asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
    </form>
</body>
</html>
