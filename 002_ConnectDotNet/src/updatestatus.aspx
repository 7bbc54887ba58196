<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="updatestatus.aspx.cs" Inherits="Connect_DotNet.UpdateStatus" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Update status</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Client: <dx:ASPxLabel ID="lblClient" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <table>
                    <tr><td>Status</td><td><dx:ASPxComboBox ID="cmbStatus" runat="server" TextField="STATUS" ValueField="STATUSCD" /></td></tr>
                    <tr id="trReminder" runat="server">
                        <td>Reminder</td>
                        <td><dx:ASPxDateEdit ID="dtpReminderDate" runat="server" /> <dx:ASPxTimeEdit ID="tmpReminderTime" runat="server" /></td>
                    </tr>
                    <tr><td>Block</td><td><dx:ASPxCheckBox ID="chkbxBlock" runat="server" /></td></tr>
                    <tr><td>Remarks</td><td><dx:ASPxMemo ID="MemoRemarks" runat="server" /></td></tr>
                </table>
                <button id="btnStatusAdd" runat="server" type="submit">Add status</button>
            </ContentTemplate>
        </asp:UpdatePanel>
        <h4 id="hModaltitle" runat="server">History</h4>
        <dx:ASPxGridView ID="grdHistoryOfStatus" runat="server" OnHtmlRowPrepared="grdHistoryOfStatus_HtmlRowPrepared" />
        <iframe id="ifrmInsertStatus" runat="server"></iframe>
    </form>
</body>
</html>
