<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AnnualIncomeAddEdit.aspx.cs" Inherits="Connect_DotNet.AnnualIncomeAddEdit" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AnnualIncomeAddEdit</title></head>
<body>
    <form id="frmAnnualIncome" runat="server">
        <dx:ASPxComboBox ID="cboAccYear" runat="server" /> <dx:ASPxComboBox ID="cboAnnualIncome" runat="server" />
        <gn:ASPxTextBox ID="txtNetWorth" runat="server" />
        <dx:ASPxDateEdit ID="dtNetWorth" runat="server" /> <dx:ASPxTimeEdit ID="tmNetWorth" runat="server" />
        <gn:ASPxCheckBox ID="chkCompleted" runat="server" />
    </form>
</body>
</html>
