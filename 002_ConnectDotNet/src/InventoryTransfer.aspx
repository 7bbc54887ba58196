<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InventoryTransfer.aspx.cs" Inherits="Connect_DotNet.InventoryTransfer" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>InventoryTransfer</title></head>
<body>
    <form id="frmTransfer" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <gn:ASPxTextBox ID="txtProduct" runat="server" />
        <dx:ASPxLabel ID="lblStockInHand" runat="server" />
        <dx:ASPxComboBox ID="cboEntities" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboEntities_SelectedIndexChanged" />
        <dx:ASPxLabel ID="lblBranch" runat="server" />
        <dx:ASPxComboBox ID="cboBranches" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboBranches_SelectedIndexChanged" />
        <act:AutoCompleteExtender ID="AutoCompleteExtender1" runat="server" TargetControlID="txtEntity" ServiceMethod="GetCompletionList" MinimumPrefixLength="1" />
        <asp:HiddenField ID="hdnEntity" runat="server" />
        <asp:TextBox ID="txtEntity" runat="server" />
        <gn:ASPxTextBox ID="txtQuantity" runat="server" />
    </form>
</body>
</html>
