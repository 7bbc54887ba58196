<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="livetrades_sngl.aspx.cs" Inherits="Connect_DotNet.Mobile.livetrades_sngl" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>livetrades_sngl</title><script src="../Scripts/views.js"></script></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="hTradeRecordsStatus" runat="server"></div>
        <input type="hidden" id="hdnSubcd" runat="server" />
        <script>var token = '<%= token %>';</script>
        <table id="tblTrades" border="1"></table>
    </form>
<script>
if (token) listLiveTrades('GetLiveTradesAvgRate', { token: token, lasttrtime: '' }, 'tblTrades');
</script>
</body>
</html>
