<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InventoryStockAddEdit.aspx.cs" Inherits="Connect_DotNet.InventoryStockAddEdit" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Inventory stock</title></head>
<body>
    <form id="frmStockAddEdit" runat="server">
        Product <gn:ASPxTextBox ID="txtProduct" runat="server" ReadOnly="true" />
        Supplier <dx:ASPxComboBox ID="cboSuppliers" runat="server" />
        Quantity <gn:ASPxTextBox ID="txtQuantity" runat="server" Text="0" />
    </form>
</body>
</html>
