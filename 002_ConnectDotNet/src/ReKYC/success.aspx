<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="success.aspx.cs" Inherits="Connect_DotNet.ReKYC.success" %>
<!DOCTYPE html>
<html><head runat="server"><title>success</title></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divmsg" runat="server" visible="false">Account closure request signed: <span id="spanName" runat="server"></span></div>
</form></body></html>
