<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="LeadStatus.aspx.cs" Inherits="Connect_DotNet.LeadManagement.LeadStatus" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>LeadStatus</title></head>
<body>
    <form id="frmLeadStatusUpdate" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <legend id="legendLeadName" runat="server"></legend>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
        <table id="tblInput" runat="server">
            <tr><td><dx:ASPxLabel ID="lblStatus" runat="server" Text="Status" /></td>
                <td><dx:ASPxComboBox ID="cboStatus" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboStatus_SelectedIndexChanged" />
                    <button id="btnStatusAdd" runat="server" disabled="disabled">Add</button>
                    <dx:ASPxTrackBar ID="TrackBarRank" runat="server" /></td></tr>
            <tr id="trformType" runat="server"><td><dx:ASPxLabel ID="lblKycFormType" runat="server" Text="KYC form type" /></td>
                <td><dx:ASPxComboBox ID="cboKycFormType" runat="server" /></td></tr>
            <tr id="trSegments" runat="server"><td><dx:ASPxLabel ID="lblSegments" runat="server" Text="Segments" /></td>
                <td><dx:ASPxCheckBoxList ID="chbListSegments" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ShLabel17" runat="server" Text="Remarks" /></td>
                <td><dx:ASPxMemo ID="txtRemarks" runat="server" /></td></tr>
            <tr id="trAssignLead" runat="server"><td><dx:ASPxCheckBox ID="chkbxAssignLead" runat="server" AutoPostBack="true" OnCheckedChanged="chkbxAssignLead_CheckedChanged" /></td>
                <td><asp:TextBox ID="txtEntity" runat="server" /><asp:HiddenField ID="hdnEntityCd" runat="server" />
                    <act:AutoCompleteExtender ID="AutoCompleteExtender1" runat="server" TargetControlID="txtEntity" ServiceMethod="GetStaffCompletionList" MinimumPrefixLength="1" /></td></tr>
        </table>
        </ContentTemplate></asp:UpdatePanel>
        <dx:ASPxGridView ID="grdHistoryOfStatus" runat="server" />
        <h4 id="hModaltitle" runat="server"></h4>
        <iframe id="ifrmInsertStatus" runat="server"></iframe>
    </form>
</body>
</html>
