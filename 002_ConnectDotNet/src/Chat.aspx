<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Chat.aspx.cs" Inherits="Connect_DotNet.Chat" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Chat</title></head>
<body>
    <form id="frmChat" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hdnLoginUserName" runat="server" />
        <asp:HiddenField ID="hdnLoginUserId" runat="server" />
        <asp:HiddenField ID="hdnLoginType" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <dx:ASPxListBox ID="lstOnline" runat="server" />
                <asp:Timer ID="tmrUpdateOnlineList" runat="server" Interval="10000" Enabled="false" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <dx:ASPxTextBox ID="txtSearch" runat="server" />
        <asp:Label ID="lblChatUserId" runat="server" />
    </form>
</body>
</html>
