<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="response.aspx.cs" Inherits="Connect_DotNet.CDSLMPI.response" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>response</title></head>
<body>
    <form id="form1" runat="server">
        <div id="divResponse" runat="server"></div>
    </form>
</body>
</html>
