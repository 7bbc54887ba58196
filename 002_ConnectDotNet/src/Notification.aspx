<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Notification.aspx.cs" Inherits="Connect_DotNet.Notification" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Notification</title></head>
<body>
    <form id="frmBroadcast" runat="server">
        <asp:HiddenField ID="hdnLoginUserName" runat="server" />
        <asp:HiddenField ID="hdnLoginUserId" runat="server" />
        <asp:HiddenField ID="hdnLoginType" runat="server" />
        <div id="divSender" runat="server"></div>
        <div id="divReceiver" runat="server"></div>
    </form>
</body>
</html>
