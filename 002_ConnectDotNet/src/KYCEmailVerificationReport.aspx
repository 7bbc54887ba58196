<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="KYCEmailVerificationReport.aspx.cs" Inherits="Connect_DotNet.KYCEmailVerificationReport" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>KYCEmailVerificationReport</title></head>
<body>
    <form id="frmLeadList" runat="server">
        <dx:ASPxComboBox ID="cboType" runat="server" />
        <dx:ASPxTextBox ID="txtSearch" runat="server" />
        <dx:ASPxGridView ID="grdKYCEmailVerificationList" runat="server" OnHtmlRowCreated="grdKYCEmailVerificationList_HtmlRowCreated" />
    </form>
</body>
</html>
