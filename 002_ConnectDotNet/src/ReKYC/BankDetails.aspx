<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BankDetails.aspx.cs" Inherits="Connect_DotNet.ReKYC.BankDetails" %>
<!DOCTYPE html>
<html><head runat="server"><title>Bank details</title></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<p>IFSC <input type="text" id="txtBankIFSC" runat="server" /></p>
<p>Account number <input type="text" id="txtBankAccountNumber" runat="server" /></p>
<p>Account number again <input type="text" id="txtConfirmBankAccountNumber" runat="server" /></p>
<p>Name on the account <input type="text" id="txtAccountName" runat="server" /></p>
<p>Type <select id="selectAccountType" runat="server"><option>Saving</option><option>Current</option></select></p>
<p>Proof of the account <select id="selectVerification" runat="server"><option>Cancelled cheque</option><option>Bank statement</option><option>Passbook</option></select> <input type="file" name="fileVerification" /></p>
<p><span id="spanMsg" runat="server"></span></p>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form>
</body></html>
