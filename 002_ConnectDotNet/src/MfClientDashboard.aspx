<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MfClientDashboard.aspx.cs" Inherits="Connect_DotNet.MfClientDashboard" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.XtraCharts.Web" TagPrefix="dxchart" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>MfClientDashboard</title></head>
<body>
    <form id="frmMfClientDashboard" runat="server">
        Net worth <gn:ASPxHyperLink ID="lnkNetWorth" runat="server" />
        <br />
        <span id="lblArrow" runat="server"></span>
        Change <gn:ASPxHyperLink ID="lnkNetWorthChange" runat="server" />
        <gn:ASPxHyperLink ID="lnkNetWorthChangePercentage" runat="server" />
        <br />
        Top gainer <gn:ASPxHyperLink ID="lnkMaxGainer" runat="server" />
        Rate <gn:ASPxHyperLink ID="lnkMaxGainerRate" runat="server" />
        Change <gn:ASPxHyperLink ID="lnkMaxGainerRateChange" runat="server" />
        <gn:ASPxHyperLink ID="lnkMaxGainerRatePercentage" runat="server" />
        <br />
        Top loser <gn:ASPxHyperLink ID="lnkMaxLoser" runat="server" />
        Rate <gn:ASPxHyperLink ID="lnkMaxLoserRate" runat="server" />
        Change <gn:ASPxHyperLink ID="lnkMaxLoserRateChange" runat="server" />
        <gn:ASPxHyperLink ID="lnkMaxLoserRatePercentage" runat="server" />
        <br />
        <gn:ASPxHyperLink ID="lnkMfGaining" runat="server" />
        <br />
        <gn:ASPxHyperLink ID="lnkMfLosing" runat="server" />
        <br />
        <gn:ASPxHyperLink ID="lnkMfNoChange" runat="server" />
        <br />
        <dxchart:WebChartControl ID="wccMFs" runat="server" />
        <dxchart:WebChartControl ID="wccCategories" runat="server" />
        <dx:ASPxGridView ID="grdNetPosition" runat="server">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="FOLIOCD" Caption="Folio" />
                <dx:GridViewDataTextColumn FieldName="Descr" Caption="Client" />
                <dx:GridViewDataTextColumn FieldName="Category" Caption="Category" />
                <dx:GridViewDataTextColumn FieldName="HOLDNATURE" Caption="Holding" />
                <dx:GridViewDataTextColumn FieldName="Units" Caption="Units" />
                <dx:GridViewDataTextColumn FieldName="PurchaseValue" Caption="Purchase Value" />
                <dx:GridViewDataTextColumn FieldName="DayGainValue" Caption="Day's Gain" />
                <dx:GridViewDataTextColumn FieldName="DayGainPercent" Caption="Day's Gain %" />
                <dx:GridViewDataTextColumn FieldName="TotalGainValue" Caption="Total Gain" />
                <dx:GridViewDataTextColumn FieldName="TotalGainPercent" Caption="Total Gain %" />
                <dx:GridViewDataTextColumn FieldName="CurrentValue" Caption="Current Value" />
            </Columns>
        </dx:ASPxGridView>
    </form>
</body>
</html>
