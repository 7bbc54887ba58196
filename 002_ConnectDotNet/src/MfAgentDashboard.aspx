<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MfAgentDashboard.aspx.cs" Inherits="Connect_DotNet.MfAgentDashboard" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>MfAgentDashboard</title></head>
<body>
    <form id="frmMfAgentDashboard" runat="server">
        <gn:ASPxHyperLink ID="lnkGroupA" runat="server" />
        <gn:ASPxHyperLink ID="lnkClientsA" runat="server" />
        <gn:ASPxHyperLink ID="lnkAumA" runat="server" />
        <gn:ASPxHyperLink ID="lnkGroupB" runat="server" />
        <gn:ASPxHyperLink ID="lnkClientsB" runat="server" />
        <gn:ASPxHyperLink ID="lnkAumB" runat="server" />
        <gn:ASPxHyperLink ID="lnkGroupC" runat="server" />
        <gn:ASPxHyperLink ID="lnkClientsC" runat="server" />
        <gn:ASPxHyperLink ID="lnkAumC" runat="server" />
        <gn:ASPxHyperLink ID="lnkGroupRem" runat="server" />
        <gn:ASPxHyperLink ID="lnkClientsRem" runat="server" />
        <gn:ASPxHyperLink ID="lnkAumRem" runat="server" />
        <gn:ASPxHyperLink ID="lnkGroupTot" runat="server" />
        <gn:ASPxHyperLink ID="lnkClientsTot" runat="server" />
        <gn:ASPxHyperLink ID="lnkAumTot" runat="server" />
        <gn:ASPxHyperLink ID="lnkPurchasesYear" runat="server" />
        <gn:ASPxHyperLink ID="lnkPurchasesMonth" runat="server" />
        <gn:ASPxHyperLink ID="lnkSwitchInYear" runat="server" />
        <gn:ASPxHyperLink ID="lnkSwitchInMonth" runat="server" />
        <gn:ASPxHyperLink ID="lnkSwitchOutYear" runat="server" />
        <gn:ASPxHyperLink ID="lnkSwitchOutMonth" runat="server" />
        <gn:ASPxHyperLink ID="lnkRedemptionYear" runat="server" />
        <gn:ASPxHyperLink ID="lnkRedemptionMonth" runat="server" />
        <gn:ASPxHyperLink ID="lnkTotalYear" runat="server" />
        <gn:ASPxHyperLink ID="lnkTotalMonth" runat="server" />
        <gn:ASPxHyperLink ID="lnkLiquidUst" runat="server" />
        <gn:ASPxHyperLink ID="lnkDebt" runat="server" />
        <gn:ASPxHyperLink ID="lnkGold" runat="server" />
        <gn:ASPxHyperLink ID="lnkEquity" runat="server" />
        <gn:ASPxHyperLink ID="lnkArbitrage" runat="server" />
    </form>
</body>
</html>
