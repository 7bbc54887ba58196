<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddEdit_DP_Account.aspx.cs" Inherits="Connect_DotNet.AddEdit_DP_Account" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor" TagPrefix="ss" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AddEdit_DP_Account</title></head>
<body>
    <form id="frmDPAddEdit" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <ss:ucMessage ID="uc_Message" runat="server" />
        <dx:ASPxLabel ID="ShLabel1" runat="server" Text="Account type" />
        <dx:ASPxComboBox ID="cboAccType" runat="server" />
        <dx:ASPxLabel ID="ShLabel40" runat="server" Text="DP" />
        <asp:TextBox ID="txtDP" runat="server" AutoPostBack="true" OnTextChanged="txtDP_TextChanged" />
        <act:AutoCompleteExtender ID="AutoCompleteExtenderDP" runat="server" TargetControlID="txtDP" ServiceMethod="GetDPCompletionList" MinimumPrefixLength="1" />
        <asp:HiddenField ID="hdnDPCode" runat="server" />
        <dx:ASPxLabel ID="ShLabel2" runat="server" Text="DP ID" /> <dx:ASPxTextBox ID="txtDPID" runat="server" />
        <dx:ASPxLabel ID="ShLabel4" runat="server" Text="Client ID" /> <dx:ASPxTextBox ID="txtClientID" runat="server" />
        <dx:ASPxLabel ID="ShLabel3" runat="server" Text="Client name" /> <dx:ASPxTextBox ID="txtClientName" runat="server" />
    </form>
</body>
</html>
