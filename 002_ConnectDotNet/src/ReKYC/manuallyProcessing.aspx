<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manuallyProcessing.aspx.cs" Inherits="Connect_DotNet.ReKYC.manuallyProcessing" %>
<!DOCTYPE html>
<html><head runat="server"><title>manuallyProcessing</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<span id="hFullName" runat="server"></span>
<span id="spanUCC" runat="server"></span>
<span id="spanDOB" runat="server"></span>
<span id="spanPAN" runat="server"></span>
<span id="spanAadhaar" runat="server"></span>
<span id="spanMobile" runat="server"></span>
<span id="spanEmail" runat="server"></span>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<div id="divAddress" runat="server"></div>
<textarea id="txtOldAddress" runat="server"></textarea>
<div id="divChangeNewAddress" runat="server"></div>
<input type="text" id="txtAdd1" runat="server" />
<input type="text" id="txtAdd2" runat="server" />
<input type="text" id="txtAdd3" runat="server" />
<input type="text" id="txtCity" runat="server" />
<input type="text" id="txtPincode" runat="server" />
<asp:DropDownList ID="cmbState" runat="server"></asp:DropDownList>
<asp:DropDownList ID="cmbCountry" runat="server"></asp:DropDownList>
<div id="divDOB" runat="server"></div>
<input type="text" id="dtDateofBirthOld" runat="server" />
<input type="text" id="dtDateofBirth" runat="server" />
<button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
<div id="divAlertMsg" runat="server"></div>
<span id="spanAadhaarUploadNotes" runat="server"></span>
<strong id="strongPAN" runat="server"></strong>
<strong id="strongAadhaar" runat="server"></strong>
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkDigiLocker" runat="server">hlinkDigiLocker</a>
<a id="hlinkCapturePhoto" runat="server">hlinkCapturePhoto</a>
<a id="hlinkIncomeProfile" runat="server">hlinkIncomeProfile</a>
<a id="hlinkTradingPreference" runat="server">hlinkTradingPreference</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
</form>
<script>
onClick('btnSaveContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body></html>
