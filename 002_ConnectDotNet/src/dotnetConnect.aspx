<%@ Page Language="C#" AutoEventWireup="true" Inherits="Connect_DotNet.dotnetConnect" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Connect</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
