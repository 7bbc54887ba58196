<%@ Page Language="C#" AutoEventWireup="true" Inherits="Connect_DotNet.ErrorPage" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Error</title>
</head>
<body>
    <form id="fromError" runat="server">
        <h2>Sorry, an error occurred while processing your request.</h2>
    </form>
</body>
</html>
