<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="livetrades.aspx.cs" Inherits="Connect_DotNet.Mobile.livetrades" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>livetrades</title></head>
<body>
    <form id="form1" runat="server">
        <div id="hTradeRecordsStatus" runat="server"></div>

        <script>var token = '<%= token %>';</script>
    </form>
</body>
</html>
