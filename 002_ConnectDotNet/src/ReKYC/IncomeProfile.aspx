<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="incomeProfile.aspx.cs" Inherits="Connect_DotNet.ReKYC.incomeProfile" %>
<!DOCTYPE html>
<html><head runat="server"><title>incomeProfile</title><script src="../Scripts/views.js"></script></head><body>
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
<asp:RadioButtonList ID="rdblMaritalStatus" runat="server"><asp:ListItem Value="M">Married</asp:ListItem><asp:ListItem Value="S">Single</asp:ListItem></asp:RadioButtonList>
<input type="text" id="txtAnnualIncome" runat="server" />
<asp:DropDownList ID="cmbIncomeRange" runat="server"></asp:DropDownList>
<input type="text" id="txtTradingExperience" runat="server" />
<select id="selectOccupation" runat="server"><option value="Private Sector">Private Sector</option><option value="Public Sector">Public Sector</option><option value="Government Service">Government Service</option><option value="Business">Business</option><option value="Professional">Professional</option><option value="Agriculturist">Agriculturist</option><option value="Retired">Retired</option><option value="Housewife">Housewife</option><option value="Student">Student</option><option value="Others">Others</option></select>
<input type="checkbox" id="checkPoliticallyExposed" runat="server" />
<button type="button" id="btnContinue" runat="server">btnContinue</button>
<div id="divAlertMsg" runat="server"></div>
<img id="ImgAadhaar" runat="server" alt="" />
<img id="ImgLivePhotoCaptured" runat="server" alt="" />
<span id="spanAddress" runat="server"></span>
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkDigiLocker" runat="server">hlinkDigiLocker</a>
<a id="hlinkManuallyProcessing" runat="server">hlinkManuallyProcessing</a>
<span id="spanManuallyProcessing" runat="server"></span>
<a id="hlinkCapturePhoto" runat="server">hlinkCapturePhoto</a>
<a id="hlinkTradingPreference" runat="server">hlinkTradingPreference</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
</form>
<script>function alertModal(a,b){if(a)alert(a+(b?": "+b:""));}</script>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body></html>
