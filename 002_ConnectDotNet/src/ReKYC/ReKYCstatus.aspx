<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReKYCstatus.aspx.cs" Inherits="Connect_DotNet.ReKYC.ReKYCstatus" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html><head runat="server"><title>ReKYCstatus</title></head><body>
<form id="form1" runat="server">
<select id="selectReKYCType" runat="server" onchange="this.form.submit()"><option value="Account Modification">Account Modification</option><option value="Account Closure">Account Closure</option></select>
<dx:ASPxGridView ID="grdReKYCStatus" runat="server" OnHtmlRowCreated="grdReKYCStatus_HtmlRowCreated" />
</form></body></html>
