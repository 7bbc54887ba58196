<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DailyExposure.aspx.cs" Inherits="Connect_DotNet.DailyExposure" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>DailyExposure</title></head>
<body>
    <form id="form1" runat="server">
        <dx:ASPxButton ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <dx:ASPxGridView ID="grdDailyExposure" runat="server">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="UCC" Caption="UCC" />
                <dx:GridViewDataTextColumn FieldName="Client" Caption="Client" />
                <dx:GridViewDataTextColumn FieldName="toDateBal" Caption="Ledger Balance" />
                <dx:GridViewDataTextColumn FieldName="segment" Caption="Segment" />
                <dx:GridViewDataTextColumn FieldName="unclcr" Caption="Uncleared Credit" />
                <dx:GridViewDataTextColumn FieldName="cashMrgn" Caption="Cash Margin" />
                <dx:GridViewDataTextColumn FieldName="unclMrgn" Caption="Uncleared Margin" />
                <dx:GridViewDataTextColumn FieldName="shareCash" Caption="Share Cash" />
                <dx:GridViewDataTextColumn FieldName="buyDebit" Caption="Buy Debit" />
                <dx:GridViewDataTextColumn FieldName="cashComp" Caption="Cash Component" />
                <dx:GridViewDataTextColumn FieldName="shareMrgn" Caption="Share Margin" />
                <dx:GridViewDataTextColumn FieldName="initMargin" Caption="Initial Margin" />
                <dx:GridViewDataTextColumn FieldName="TradingBaseCapital" Caption="Trading Base Capital" />
            </Columns>
        </dx:ASPxGridView>
        <dx:ASPxGridViewExporter ID="ASPxGridViewExporter1" runat="server" GridViewID="grdDailyExposure" />
    </form>
</body>
</html>
