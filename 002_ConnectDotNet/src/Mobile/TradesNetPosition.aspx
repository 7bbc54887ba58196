<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TradesNetPosition.aspx.cs" Inherits="Connect_DotNet.Mobile.TradesNetPosition" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TradesNetPosition</title></head>
<body>
    <form id="form1" runat="server">
        <div id="hTradeRecordsStatus" runat="server"></div>
        <input type="hidden" id="hdnSubcd" runat="server" />
        <script>var token = '<%= token %>';</script>
    </form>
</body>
</html>
