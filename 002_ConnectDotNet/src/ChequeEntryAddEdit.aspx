<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChequeEntryAddEdit.aspx.cs" Inherits="Connect_DotNet.ChequeEntryAddEdit" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>ChequeEntryAddEdit</title></head>
<body>
    <form id="frmChequeEntries" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <dx:ASPxComboBox ID="cboSegment" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboSegment_SelectedIndexChanged" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <dx:ASPxComboBox ID="cboRecvBank" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <dx:ASPxTextBox ID="txtRecvAcc" runat="server" />
        <act:AutoCompleteExtender ID="AutoCompleteExtender1" runat="server" TargetControlID="txtClient" ServiceMethod="GetCompletionList" MinimumPrefixLength="1" />
        <asp:HiddenField ID="hdnSubCd" runat="server" />
        <asp:TextBox ID="txtClient" runat="server" AutoPostBack="true" OnTextChanged="txtClient_TextChanged" />
        <asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <dx:ASPxComboBox ID="cboAccNo" runat="server" />
        <dx:ASPxTextBox ID="txtAccNo" runat="server" AutoPostBack="true" OnTextChanged="txtAccNo_TextChanged" />
        <asp:HiddenField ID="hdnBankCd" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel4" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <dx:ASPxTextBox ID="txtBank" runat="server" />
        <dx:ASPxTextBox ID="txtAmount" runat="server" />
        <dx:ASPxTextBox ID="txtChequeNo" runat="server" />
        <dx:ASPxTextBox ID="txtReference" runat="server" />
        <dx:ASPxDateEdit ID="dtCheque" runat="server" />
        <dx:ASPxMemo ID="txtNarration" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel5" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
        <asp:FileUpload ID="uldChequeImage" runat="server" />
        <asp:HiddenField ID="hdnFileName" runat="server" />
        <dx:ASPxLabel ID="lblUploadStatus" runat="server" />
        <dx:ASPxButton ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
        <dx:ASPxButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
