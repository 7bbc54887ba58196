<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AuthorizedRepresentative.aspx.cs" Inherits="Connect_DotNet.ReKYC.AuthorizedRepresentative" %>
<!DOCTYPE html>
<html><head runat="server"><title>Authorised representative</title></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<p><input type="checkbox" id="checkSkip" runat="server" /> No authorised representative</p>
<p>Name <input type="text" id="txtName" runat="server" /></p>
<p>KYC number <input type="text" id="txtKYCNo" runat="server" /></p>
<p>Relation <input type="text" id="txtRelation" runat="server" /></p>
<p>Father's / spouse's name <input type="text" id="txtFatherSpouseName" runat="server" /> Mother's name <input type="text" id="txtMotherName" runat="server" /></p>
<p>Date of birth (yyyy-mm-dd) <input type="text" id="txtDOB" runat="server" /> Gender <select id="selectGender" runat="server"><option value="M">Male</option><option value="F">Female</option><option value="O">Other</option></select> Nationality <input type="text" id="txtNationality" runat="server" /></p>
<p>PAN <input type="text" id="txtPAN" runat="server" /> Aadhaar <input type="text" id="txtAadhaar" runat="server" /></p>
<p>Mobile <input type="text" id="txtMobile" runat="server" /></p>
<p>E-mail <input type="text" id="txtEmail" runat="server" /></p>
<p>Address <input type="text" id="txtAddress" runat="server" /></p>
<p>Photo <input type="file" name="filePhoto" /> Signature <input type="file" name="fileSignature" /> PAN copy <input type="file" name="filePAN" /> Aadhaar copy <input type="file" name="fileAadhaar" /></p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
