<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="terms.aspx.cs" Inherits="Connect_DotNet.eKYC.terms" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Terms</title>
</head>
<body>
    <form id="form1" runat="server">
            <span id="spanTopHeader" runat="server"></span>
            <div><%= termsandconditionsHTML %></div>

    </form>
</body>
</html>
