<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DematAccount.aspx.cs" Inherits="Connect_DotNet.ReKYC.DematAccount" %>
<!DOCTYPE html>
<html><head runat="server"><title>Demat account</title></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<p>DP id <input type="text" id="txtDPID" runat="server" /></p>
<p>Client id <input type="text" id="txtClientId" runat="server" /></p>
<p>Client master list of the account <input type="file" name="fileClientMaster" /></p>
<p><input type="checkbox" id="checkDDPI" runat="server" /> DDPI on this account</p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
