<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="livetrades_sngl.aspx.cs" Inherits="Connect_DotNet.Mobile.livetrades_sngl" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>livetrades_sngl</title></head>
<body>
    <form id="form1" runat="server">
        <div id="hTradeRecordsStatus" runat="server"></div>
        <input type="hidden" id="hdnSubcd" runat="server" />
        <script>var token = '<%= token %>';</script>
    </form>
</body>
</html>
