<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConfirmDetails.aspx.cs" Inherits="Connect_DotNet.ReKYC.ConfirmDetails" %>
<!DOCTYPE html>
<html><head runat="server"><title>ConfirmDetails</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<span id="spanType" runat="server"></span>
<span id="paraTitle" runat="server"></span>
<div id="divMain" runat="server">
<span id="hName" runat="server"></span>
<span id="spanUCC" runat="server"></span>
<span id="spanPAN" runat="server"></span>
<span id="hInactiveMsg" runat="server"></span>
<span id="spanLastTradeDate" runat="server"></span>
<input type="checkbox" id="optionMobile" runat="server" />
<input type="text" id="txtMobile" runat="server" />
<input type="checkbox" id="optionEmail" runat="server" />
<input type="text" id="txtEmail" runat="server" />
<input type="checkbox" id="optionDateofBirth" runat="server" />
<input type="text" id="txtDateofBirth" runat="server" />
<input type="checkbox" id="optionIncome" runat="server" />
<input type="text" id="txtIncome" runat="server" />
<input type="checkbox" id="optionAddress" runat="server" />
<textarea id="txtAddress" runat="server"></textarea>
<input type="checkbox" id="optionSegments" runat="server" />
<textarea id="txtSegments" runat="server"></textarea>
<input type="checkbox" id="optionBankDetails" runat="server" />
<table><tbody id="tbodyBanks" runat="server"></tbody></table>
<input type="checkbox" id="optionNomination" runat="server" />
<table><tbody id="tbodyNominees" runat="server"></tbody></table>
<input type="checkbox" id="optionDPDetails" runat="server" />
<table><tbody id="tbodyDP" runat="server"></tbody></table>
<input type="checkbox" id="optionDDPI" runat="server" />
<span id="spanDDPI" runat="server"></span>
<input type="checkbox" id="optionAuthorizedRepresentative" runat="server" />
<input type="text" id="txtAuthorizedRepresentative" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnRequest" runat="server" Text="btnRequest" OnClick="btnRequest_Click" />
<input type="hidden" id="hdnBtnRequestClicked" runat="server" />
<input type="hidden" id="hdnRequestMode" runat="server" />
</div>
<div id="divErrorMsg" runat="server">
<span id="spanError" runat="server"></span>
</div>
<div id="divLinkReKYCStatus" runat="server"></div>
<a id="linkReKYCStatus" runat="server"></a>
</form>
<script>function alertModal(a,b){if(a)alert(a+(b?": "+b:""));}</script>
<script>
// the ticked changes, as the request's list of changes
var changeOf = { optionMobile: 'Mobile', optionEmail: 'Email', optionDateofBirth: 'DOB', optionIncome: 'Income', optionAddress: 'Address', optionSegments: 'Segments',
    optionBankDetails: 'Bank', optionNomination: 'Nomination', optionDPDetails: 'DP', optionDDPI: 'DDPI', optionAuthorizedRepresentative: 'Authorized Representative' };
byId('form1').addEventListener('submit', function () {
    byId('hdnBtnRequestClicked').value = Object.keys(changeOf).filter(function (id) { return byId(id) && byId(id).checked; }).map(function (id) { return changeOf[id]; }).join(',');
});
</script>
</body></html>
