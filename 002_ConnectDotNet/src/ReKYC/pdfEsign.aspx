<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="pdfEsign.aspx.cs" Inherits="Connect_DotNet.ReKYC.pdfEsign" %>
<!DOCTYPE html>
<html><head runat="server"><title>pdfEsign</title></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
</form></body></html>
