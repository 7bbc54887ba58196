<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="accountClosure.2.aspx.cs" Inherits="Connect_DotNet.ReKYC.accountClosure" %>
<!DOCTYPE html>
<html>
<head><title>Account closure</title>
<script>
function showFinal() { document.getElementById('divOTP').style.display = 'block'; }
function setErrorMsg(msg) { document.getElementById('spanOTPErrorMsg').innerHTML = msg; }
</script>
    <script src="../Scripts/views.js"></script>
</head>
<body>
<form id="msform" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divMainErrorMsg" runat="server" style="display:none"><span id="spanError" runat="server"></span></div>
<div id="divMain" runat="server">
  <asp:CheckBoxList ID="chblAccountType" runat="server">
    <asp:ListItem Value="Trading">Trading</asp:ListItem>
    <asp:ListItem Value="Depository">Depository</asp:ListItem>
  </asp:CheckBoxList>
  <div id="divTradingMsg" runat="server" style="display:none">No trading account to close.</div>
  <div id="divtradingcard" runat="server">
    UCC <input type="text" id="tradingucc" runat="server" />
    Name <input type="text" id="tradingname" runat="server" />
    Ledger balance <input type="text" id="tradingLedgerbalance" runat="server" />
    Reason <textarea id="tradingClosureReason" runat="server"></textarea>
  </div>
  <div id="divdepositoryMsg" runat="server" style="display:none">No depository account to close.</div>
  <div id="divdepositorycard" runat="server">
    <asp:CheckBoxList ID="chblDepositories" runat="server" />
    <%= cDpDetailsHtml %>
  </div>
  <div><%= termsandconditionsHTML %></div>
  <input type="hidden" id="hdnLatitude" runat="server" />
  <input type="hidden" id="hdnLongitude" runat="server" />
  <input type="hidden" id="hdnTimestamp" runat="server" />
  <input type="hidden" id="hdnBtnSubmiClicked" runat="server" />
  <button type="button" id="btnContinue" runat="server" onclick="document.getElementById('hdnBtnSubmiClicked').value='1';document.getElementById('btnSubmit').click();">Continue</button>
  <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
  <div id="divLoading" runat="server" style="display:none">Please wait…</div>
  <div id="divOTP" runat="server" style="display:none">
    <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
      <div id="divOTPValidate" runat="server" style="display:none">
        <span id="spanMsg" runat="server"></span> <span id="spanOTP" runat="server"></span>
        OTP <input type="text" id="txtOTP" runat="server" />
        <span id="spanOTPErrorMsg" runat="server"></span>
      </div>
      <input type="hidden" id="hdnBtnOTPClicked" runat="server" />
      <asp:Button ID="btnOTP" runat="server" Text="OTP" OnClick="btnOTP_Click" />
    </ContentTemplate></asp:UpdatePanel>
    <button type="button" id="btnPreview">Preview</button> <button type="button" id="btnSendOTP">Send OTP</button> <button type="button" id="btnValidateOTP">Validate OTP</button>
  </div>
</div>
</form>
<script>
fillLocation();
onClick('btnPreview', function () { postFlag('hdnBtnSubmiClicked', '2', 'btnSubmit'); });
onClick('btnSendOTP', function () { postFlag('hdnBtnOTPClicked', '1', 'btnOTP'); });
onClick('btnValidateOTP', function () { postFlag('hdnBtnOTPClicked', '2', 'btnOTP'); });
</script>
</body>
</html>
