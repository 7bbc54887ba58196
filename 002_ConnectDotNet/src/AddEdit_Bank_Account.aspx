<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddEdit_Bank_Account.aspx.cs" Inherits="Connect_DotNet.AddEdit_Bank_Account" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AddEdit_Bank_Account</title></head>
<body>
    <form id="frmBankAddEdit" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <dx:ASPxLabel ID="ShLabel1" runat="server" Text="Type" /> <dx:ASPxComboBox ID="cboType" runat="server" />
        <dx:ASPxLabel ID="ShLabel40" runat="server" Text="Bank" />
        <asp:TextBox ID="txtBank" runat="server" AutoPostBack="true" OnTextChanged="txtBank_TextChanged" />
        <act:AutoCompleteExtender ID="AutoCompleteExtenderBank" runat="server" TargetControlID="txtBank" ServiceMethod="GetBankCompletionList" MinimumPrefixLength="1" />
        <asp:HiddenField ID="hdnBankCode" runat="server" />
        <dx:ASPxLabel ID="ShLabel2" runat="server" Text="RTGS" /> <dx:ASPxTextBox ID="txtRTGSNo" runat="server" />
        <dx:ASPxLabel ID="ShLabel4" runat="server" Text="MICR" /> <dx:ASPxTextBox ID="txtMICRNo" runat="server" />
        <dx:ASPxLabel ID="ShLabel5" runat="server" Text="Account no." /> <dx:ASPxTextBox ID="txtAccountNo" runat="server" />
        <dx:ASPxLabel ID="ShLabel6" runat="server" Text="Account type" /> <dx:ASPxComboBox ID="cboAccountType" runat="server" />
        <dx:ASPxLabel ID="ShLabel3" runat="server" Text="Client" /> <dx:ASPxTextBox ID="txtClientName" runat="server" />
    </form>
</body>
</html>
