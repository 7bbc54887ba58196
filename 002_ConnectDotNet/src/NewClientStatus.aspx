<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewClientStatus.aspx.cs" Inherits="Connect_DotNet.NewClientStatus" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>NewClientStatus</title></head>
<body>
    <form id="frmNewClientStatus" runat="server">
        <gn:ASPxRadioButton ID="rbnNotPaidNotTraded" runat="server" GroupName="status" Text="Not paid, not traded" Checked="true" />
        <gn:ASPxRadioButton ID="rbnPaidNotTraded" runat="server" GroupName="status" Text="Paid, not traded" />
        <gn:ASPxButton ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <dx:ASPxGridView ID="grdStatusReport" runat="server" />
    </form>
</body>
</html>
