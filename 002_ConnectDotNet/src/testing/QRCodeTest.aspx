<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="QRCodeTest.aspx.cs" Inherits="Connect_DotNet.testing.QRCodeTest" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>QRCodeTest</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtQRCode" runat="server" />
        <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
        <br /><asp:PlaceHolder ID="plBarCode" runat="server" />
    </form>
</body>
</html>
