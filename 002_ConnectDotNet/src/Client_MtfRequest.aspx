<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Client_MtfRequest.aspx.cs" Inherits="Connect_DotNet.Client_MtfRequest" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Client_MtfRequest</title></head>
<body>
    <form id="frmClMtfReq" runat="server">
        <div id="divTop" runat="server"><dx:ASPxLabel ID="lblDate" runat="server" /></div>
        <div id="divGrid" runat="server">
            <dx:ASPxGridView ID="grdTrades" runat="server" KeyFieldName="Npk" OnRowUpdating="grdTrades_RowUpdating" OnHtmlRowPrepared="grdTrades_HtmlRowPrepared">
                <Columns>
                    <dx:GridViewDataTextColumn FieldName="IsSelected" Caption="Select" />
                    <dx:GridViewDataTextColumn FieldName="Share" Caption="Share Name" />
                    <dx:GridViewDataTextColumn FieldName="Exchange" Caption="Exchange" />
                    <dx:GridViewDataTextColumn FieldName="BuySale" Caption="Transaction Type" />
                    <dx:GridViewDataTextColumn FieldName="Qty" Caption="No. Of Shares" />
                    <dx:GridViewDataTextColumn FieldName="Holdings" Caption="MTF Holdings" />
                    <dx:GridViewDataTextColumn FieldName="FundedQty" Caption="Funded Quantity" />
                    <dx:GridViewDataTextColumn FieldName="ActRate" Caption="Average Rate" />
                    <dx:GridViewDataTextColumn FieldName="NetRate" Caption="Net MTF Rate" />
                    <dx:GridViewDataTextColumn FieldName="FundedVal" Caption="Funded Value" />
                </Columns>
            </dx:ASPxGridView>
        </div>
        <div id="divSummary" runat="server">
            <dx:ASPxLabel ID="lblCurrent" runat="server" />
            <dx:ASPxLabel ID="lblFreshSum" runat="server" />
            <dx:ASPxLabel ID="lblReleaseSum" runat="server" />
            <dx:ASPxLabel ID="lblFinal" runat="server" />
        </div>
        <div id="divSubmit" runat="server">
            <dx:ASPxCheckBox ID="chkAgree" runat="server" Text="I agree" />
            <dx:ASPxButton ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
        </div>
        <div id="divSuccessful" runat="server" visible="false">Your MTF request is saved.</div>
        <div id="divAlreadyRequested" runat="server" visible="false">You have already requested MTF funding today.</div>
        <div id="divMtfReg" runat="server" visible="false">You are not registered for MTF.</div>
    </form>
</body>
</html>
