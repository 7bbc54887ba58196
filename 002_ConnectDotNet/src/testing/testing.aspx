<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="testing.aspx.cs" Inherits="Connect_DotNet.testing.testing" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>testing</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="TextBox1" runat="server" />
    </form>
</body>
</html>
