<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Nomination.aspx.cs" Inherits="Connect_DotNet.ReKYC.Nomination" %>
<!DOCTYPE html>
<html><head runat="server"><title>Nomination</title></head><body>
<form id="form1" runat="server">
<p>Nominee's name <input type="text" id="txtNomineeName" runat="server" /></p>
<p>Relation <input type="text" id="txtRelation" runat="server" /></p>
<p>Share (%) <input type="text" id="txtPercent" runat="server" value="100" /></p>
<p>Address <input type="text" id="txtAddress" runat="server" /></p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
