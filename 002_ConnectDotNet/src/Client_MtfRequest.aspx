<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Client_MtfRequest.aspx.cs" Inherits="Connect_DotNet.Client_MtfRequest" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Client_MtfRequest</title></head>
<body>
    <form id="frmClMtfReq" runat="server">
        <div id="divTop" runat="server"><dx:ASPxLabel ID="lblDate" runat="server" /></div>
        <div id="divGrid" runat="server">
            <dx:ASPxGridView ID="grdTrades" runat="server" KeyFieldName="Npk" OnRowUpdating="grdTrades_RowUpdating" OnHtmlRowPrepared="grdTrades_HtmlRowPrepared" />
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
