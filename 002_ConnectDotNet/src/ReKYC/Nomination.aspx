<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Nomination.aspx.cs" Inherits="Connect_DotNet.ReKYC.Nomination" %>
<!DOCTYPE html>
<html><head runat="server"><title>Nomination</title></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<p><input type="checkbox" id="checkOptOut" runat="server" /> I opt out of nomination</p>
<p>Nominee's name <select id="selectPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select> <input type="text" id="txtNomineeName" runat="server" /></p>
<p>Relation <input type="text" id="txtRelation" runat="server" /></p>
<p>Share (%) <input type="text" id="txtPercent" runat="server" value="100" /></p>
<p>Address <input type="text" id="txtAddress" runat="server" /> <input type="text" id="txtAdd2" runat="server" /> <input type="text" id="txtAdd3" runat="server" /></p>
<p>City <input type="text" id="txtCity" runat="server" /> PIN <input type="text" id="txtPin" runat="server" /> State <input type="text" id="txtState" runat="server" /> Country <input type="text" id="txtCountry" runat="server" /></p>
<p>Mobile <input type="text" id="txtMobile" runat="server" /> E-mail <input type="text" id="txtEmail" runat="server" /></p>
<p>Id proof <select id="selectIdProof" runat="server"><option value=""></option><option value="E">UID / AADHAR</option><option value="C">PAN</option></select> number <input type="text" id="txtIdNumber" runat="server" /> copy <input type="file" name="fileIdProof" /></p>
<p>Date of birth (yyyy-mm-dd) <input type="text" id="txtDOB" runat="server" /> <input type="checkbox" id="checkMinor" runat="server" /> The nominee is a minor</p>
<p>Guardian <select id="selectGDPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select> <input type="text" id="txtGDName" runat="server" /> relation <input type="text" id="txtGDRelation" runat="server" /></p>
<p>Guardian's address <input type="text" id="txtGDAdd1" runat="server" /> <input type="text" id="txtGDAdd2" runat="server" /> <input type="text" id="txtGDAdd3" runat="server" /></p>
<p>City <input type="text" id="txtGDCity" runat="server" /> PIN <input type="text" id="txtGDPin" runat="server" /> State <input type="text" id="txtGDState" runat="server" /> Country <input type="text" id="txtGDCountry" runat="server" /></p>
<p>Guardian's mobile <input type="text" id="txtGDMobile" runat="server" /> E-mail <input type="text" id="txtGDEmail" runat="server" /></p>
<p>Guardian's id proof <select id="selectGDIdProof" runat="server"><option value=""></option><option value="E">UID / AADHAR</option><option value="C">PAN</option></select> number <input type="text" id="txtGDIdNumber" runat="server" /> copy <input type="file" name="fileGDIdProof" /></p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
