<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="livetrades.aspx.cs" Inherits="Connect_DotNet.Mobile.livetrades" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>livetrades</title><script src="../Scripts/views.js"></script></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="hTradeRecordsStatus" runat="server"></div>

        <script>var token = '<%= token %>';</script>
        <table id="tblTrades" border="1"></table>
    </form>
<script>
if (token) listLiveTrades('GetLiveTrades', { token: token, lasttrdt: '', lasttrtime: '' }, 'tblTrades');
</script>
</body>
</html>
