<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TradesNetPosition.aspx.cs" Inherits="Connect_DotNet.Mobile.TradesNetPosition" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TradesNetPosition</title><script src="../Scripts/views.js"></script></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="hTradeRecordsStatus" runat="server"></div>
        <input type="hidden" id="hdnSubcd" runat="server" />
        <script>var token = '<%= token %>';</script>
        <table id="tblTrades" border="1"></table>
    </form>
<script>
if (token) listLiveTrades('GetLiveTradesNetPosition', { token: token, lasttrdt: '', lasttrtime: '' }, 'tblTrades');
</script>
</body>
</html>
