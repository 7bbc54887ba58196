<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AuthorizedRepresentative.aspx.cs" Inherits="Connect_DotNet.ReKYC.AuthorizedRepresentative" %>
<!DOCTYPE html>
<html><head runat="server"><title>Authorised representative</title></head><body>
<form id="form1" runat="server">
<p><input type="checkbox" id="checkSkip" runat="server" /> No authorised representative</p>
<p>Name <input type="text" id="txtName" runat="server" /></p>
<p>Relation <input type="text" id="txtRelation" runat="server" /></p>
<p>PAN <input type="text" id="txtPAN" runat="server" /></p>
<p>Mobile <input type="text" id="txtMobile" runat="server" /></p>
<p>E-mail <input type="text" id="txtEmail" runat="server" /></p>
<p>Address <input type="text" id="txtAddress" runat="server" /></p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
