<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PageResponseAnalysis.aspx.cs" Inherits="Connect_DotNet.PageResponseAnalysis" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>PageResponseAnalysis</title></head>
<body>
    <asp:Panel ID="pnlAccessMessage" runat="server" Visible="false">Only the branch manager may view this page.</asp:Panel>
    <asp:Panel ID="pnlData" runat="server">
    <form id="frmAnalysis" runat="server">
        From <dx:ASPxDateEdit ID="dtFrom" runat="server" /> To <dx:ASPxDateEdit ID="dtTo" runat="server" />
        <gn:ASPxButton ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <dx:ASPxGridView ID="grdAnlytics" runat="server" />
    </form>
    </asp:Panel>
</body>
</html>
