<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Test1.aspx.cs" Inherits="Connect_DotNet.Test1" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Test1</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
