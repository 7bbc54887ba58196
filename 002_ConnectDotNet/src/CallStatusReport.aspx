<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CallStatusReport.aspx.cs" Inherits="Connect_DotNet.CallStatusReport" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>CallStatusReport</title></head>
<body>
    <form id="frmCallStatus" runat="server">
        <asp:HiddenField ID="hdnSourceId" runat="server" />
        <dx:ASPxDateEdit ID="dtFrom" runat="server" />
        <dx:ASPxDateEdit ID="dtTo" runat="server" />
        <gn:ASPxCheckBox ID="chkSuccess" runat="server" Text="Success" />
        <gn:ASPxButton ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <dx:ASPxGridView ID="grdParent" runat="server" OnDetailRowExpandedChanged="grdParent_DetailRowExpandedChanged" />
    </form>
</body>
</html>
