<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ResponseHandler.aspx.cs" Inherits="Connect_DotNet.ResponseHandler" %>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Payment response</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
