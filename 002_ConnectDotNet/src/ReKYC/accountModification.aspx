<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="accountModification.2.aspx.cs" Inherits="Connect_DotNet.ReKYC.accountModification" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head><title>Account modification</title>
<script>
function alertModal(msg) { alert(msg); }
function verificationThenAddBank() { }
function addUpdateMobileRequest() { document.getElementById('hdnModType').value = 'Update Mobile'; document.forms[0].submit(); }
function addUpdatEmailRequest() { document.getElementById('hdnModType').value = 'Update Email'; document.forms[0].submit(); }
</script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divErrorMsg" runat="server" style="display:none"><span id="spanError" runat="server"></span></div>
<div id="divMain" runat="server">
    <dx:ASPxGridView ID="grdBanks" runat="server" OnHtmlRowCreated="grdBanks_HtmlRowCreated" />
    <dx:ASPxGridView ID="grdModificationRequests" runat="server" />
    <dx:ASPxGridView ID="grdNominees" runat="server" />
    <ajaxToolkit:AsyncFileUpload ID="bankValidationAsyncFileUpload" runat="server" OnUploadedComplete="bankValidationAsyncFileUpload_UploadedComplete" />
    <ajaxToolkit:AsyncFileUpload ID="dpClientMasterAsyncFileUpload" runat="server" OnUploadedComplete="dpClientMasterAsyncFileUpload_UploadedComplete" />
    <ajaxToolkit:AsyncFileUpload ID="nomDocAsyncFileUpload" runat="server" OnUploadedComplete="nomDocAsyncFileUpload_UploadedComplete" />
    <ajaxToolkit:AsyncFileUpload ID="nomMinorGuardianDocAsyncFileUpload" runat="server" OnUploadedComplete="nomMinorGuardianDocAsyncFileUpload_UploadedComplete" />
    <asp:CheckBoxList ID="chblSegments" runat="server" />
    <asp:DropDownList ID="cmbAddressCountry" runat="server" />
    <asp:DropDownList ID="cmbAddressProof" runat="server"><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Voter ID">Voter ID</asp:ListItem><asp:ListItem Value="Driving Licence">Driving Licence</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbAddressState" runat="server" />
    <asp:DropDownList ID="cmbAuthorizedRepresentativeGender" runat="server"><asp:ListItem Value="M">Male</asp:ListItem><asp:ListItem Value="F">Female</asp:ListItem><asp:ListItem Value="O">Other</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbBanks" runat="server" />
    <asp:DropDownList ID="cmbCorrAddressCountry" runat="server" />
    <asp:DropDownList ID="cmbCorrAddressProof" runat="server"><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Voter ID">Voter ID</asp:ListItem><asp:ListItem Value="Driving Licence">Driving Licence</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbCorrAddressState" runat="server" />
    <asp:DropDownList ID="cmbDateofBirthProof" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Birth Certificate">Birth Certificate</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbDerivativesIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbIncomeRange" runat="server"><asp:ListItem Value="01">Below 1 Lac</asp:ListItem><asp:ListItem Value="02">1-5 Lac</asp:ListItem><asp:ListItem Value="03">5-10 Lac</asp:ListItem><asp:ListItem Value="04">10-25 Lac</asp:ListItem><asp:ListItem Value="05">More than 25 Lac</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbNomCountry" runat="server" />
    <asp:DropDownList ID="cmbNomIdType" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbNomMinorGuardianCountry" runat="server" />
    <asp:DropDownList ID="cmbNomMinorGuardianIdType" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem></asp:DropDownList>
    <asp:DropDownList ID="cmbNomMinorGuardianState" runat="server" />
    <asp:DropDownList ID="cmbNomState" runat="server" />
    <button type="button" id="btnSendEmailOTP" runat="server">btnSendEmailOTP</button>
    <button type="button" id="btnSendMobileOTP" runat="server">btnSendMobileOTP</button>
    <div id="divInstructionContent" runat="server"></div>
    <span id="spanAadhaar" runat="server"></span>
    <span id="spanAddress" runat="server"></span>
    <span id="spanAuthorizedRepresentative" runat="server"></span>
    <span id="spanBankDetails" runat="server"></span>
    <span id="spanBrokerName" runat="server"></span>
    <span id="spanDateofBirth" runat="server"></span>
    <span id="spanEmail" runat="server"></span>
    <span id="spanIncomeRange" runat="server"></span>
    <span id="spanMobile" runat="server"></span>
    <span id="spanName" runat="server"></span>
    <span id="spanNomination" runat="server"></span>
    <span id="spanPAN" runat="server"></span>
    <input type="checkbox" id="chkCorrAddrSameAsPerm" runat="server" />
    <input type="checkbox" id="chkNomIsMinor" runat="server" />
    <input type="file" id="AddressProofFile" runat="server" />
    <input type="file" id="corrAddressProofFile" runat="server" />
    <input type="text" id="authorizedRepresentativeAadhaar" runat="server" />
    <input type="text" id="authorizedRepresentativeDOB" runat="server" />
    <input type="text" id="authorizedRepresentativeMobile" runat="server" />
    <input type="text" id="dtDateofBirth" runat="server" />
    <input type="text" id="dtDateofBirthOld" runat="server" />
    <input type="text" id="dtNomDateofBirth" runat="server" />
    <input type="text" id="txtAddressPincode" runat="server" />
    <input type="text" id="txtBankAcNo" runat="server" />
    <input type="text" id="txtCorrAddressPincode" runat="server" />
    <input type="text" id="txtMobileOld" runat="server" />
    <input type="text" id="txtNomMinorGuardianMobile" runat="server" />
    <input type="text" id="txtNomMinorGuardianPhone" runat="server" />
    <input type="text" id="txtNomMinorGuardianPincode" runat="server" />
    <input type="text" id="txtNomMobile" runat="server" />
    <input type="text" id="txtNomPercent" runat="server" />
    <input type="text" id="txtNomPhone" runat="server" />
    <input type="text" id="txtNomPincode" runat="server" />
    <input type="text" id="txtPrimaryBankAcNo" runat="server" />
    <input type="hidden" id="hdnAddNomineeValue" runat="server" />
    <input type="hidden" id="hdnBankAvailable" runat="server" />
    <input type="hidden" id="hdnBankValidation" runat="server" />
    <input type="hidden" id="hdnBtnSubmitModificationRequestsClicked" runat="server" />
    <input type="hidden" id="hdnBtnUpdateEmailClicked" runat="server" />
    <input type="hidden" id="hdnBtnUpdateMobileClicked" runat="server" />
    <input type="hidden" id="hdnDigiLockerOpenTab" runat="server" />
    <input type="hidden" id="hdnErrorMsgModalOpen" runat="server" />
    <input type="hidden" id="hdnLatitude" runat="server" />
    <input type="hidden" id="hdnLongitude" runat="server" />
    <input type="hidden" id="hdnModType" runat="server" />
    <input type="hidden" id="hdnModTypeValue" runat="server" />
    <input type="hidden" id="hdnNomResidualPercent" runat="server" />
    <input type="hidden" id="hdnNominee1Share" runat="server" />
    <input type="hidden" id="hdnNominee2Share" runat="server" />
    <input type="hidden" id="hdnNominee3Share" runat="server" />
    <input type="hidden" id="hdnNomineeMode" runat="server" />
    <input type="hidden" id="hdnNomineesAvailable" runat="server" />
    <input type="hidden" id="hdnRemoveBankAcNo" runat="server" />
    <input type="hidden" id="hdnTimestamp" runat="server" />
    <input type="text" id="authorizedRepresentativeEmail" runat="server" />
    <input type="text" id="authorizedRepresentativeFatherSpouseName" runat="server" />
    <input type="text" id="authorizedRepresentativeKYCNo" runat="server" />
    <input type="text" id="authorizedRepresentativeMotherName" runat="server" />
    <input type="text" id="authorizedRepresentativeName" runat="server" />
    <input type="text" id="authorizedRepresentativeNationality" runat="server" />
    <input type="text" id="authorizedRepresentativePanCard" runat="server" />
    <input type="text" id="authorizedRepresentativeRelation" runat="server" />
    <input type="text" id="txtAddress1" runat="server" />
    <input type="text" id="txtAddress2" runat="server" />
    <input type="text" id="txtAddress3" runat="server" />
    <input type="text" id="txtAddressCity" runat="server" />
    <input type="text" id="txtBankAcName" runat="server" />
    <input type="text" id="txtBankIFSC" runat="server" />
    <input type="text" id="txtCorrAddress1" runat="server" />
    <input type="text" id="txtCorrAddress2" runat="server" />
    <input type="text" id="txtCorrAddress3" runat="server" />
    <input type="text" id="txtCorrAddressCity" runat="server" />
    <input type="text" id="txtCurrentIncome" runat="server" />
    <input type="text" id="txtDPClientID" runat="server" />
    <input type="text" id="txtDPID" runat="server" />
    <input type="text" id="txtEmail" runat="server" />
    <input type="text" id="txtEmailOTP" runat="server" />
    <input type="text" id="txtEmailOld" runat="server" />
    <input type="text" id="txtMobile" runat="server" />
    <input type="text" id="txtMobileOTP" runat="server" />
    <input type="text" id="txtName" runat="server" />
    <input type="text" id="txtNomAdd1" runat="server" />
    <input type="text" id="txtNomAdd2" runat="server" />
    <input type="text" id="txtNomAdd3" runat="server" />
    <input type="text" id="txtNomCity" runat="server" />
    <input type="text" id="txtNomEmail" runat="server" />
    <input type="text" id="txtNomIDNo" runat="server" />
    <input type="text" id="txtNomMinorGuardianAdd1" runat="server" />
    <input type="text" id="txtNomMinorGuardianAdd2" runat="server" />
    <input type="text" id="txtNomMinorGuardianAdd3" runat="server" />
    <input type="text" id="txtNomMinorGuardianCity" runat="server" />
    <input type="text" id="txtNomMinorGuardianEmail" runat="server" />
    <input type="text" id="txtNomMinorGuardianIDNo" runat="server" />
    <input type="text" id="txtNomMinorGuardianName" runat="server" />
    <input type="text" id="txtNomMinorGuardianRelation" runat="server" />
    <input type="text" id="txtNomName" runat="server" />
    <input type="text" id="txtNomRelation" runat="server" />
    <input type="text" id="txtPAN" runat="server" />
    <input type="text" id="txtUCC" runat="server" />
    <select id="selectBankType" runat="server"><option>Primary</option><option>Secondary</option></select>
    <select id="selectBankValidationType" runat="server"><option>Cancelled Cheque</option><option>Bank Statement</option></select>
    <select id="selectNomMinorGuardianPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select>
    <select id="selectNomPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select>
    <textarea id="authorizedRepresentativeAddress" runat="server"></textarea>
    <textarea id="txtOldCorrAddress" runat="server"></textarea>
    <textarea id="txtOldPermAddress" runat="server"></textarea>
    <asp:RadioButtonList ID="rblDDPIAdditionRevocation" runat="server"><asp:ListItem Value="Addition">Addition</asp:ListItem><asp:ListItem Value="Revocation">Revocation</asp:ListItem></asp:RadioButtonList>
    <asp:Button ID="btnFindBank" runat="server" Text="Find bank" OnClick="btnFindBank_Click" />
    <asp:Button ID="btnUpdateMobile" runat="server" Text="Update mobile" OnClick="btnUpdateMobile_Click" />
    <asp:Button ID="btnUpdateEmail" runat="server" Text="Update email" OnClick="btnUpdateEmail_Click" />
    <asp:Button ID="btnSubmitModificationRequests" runat="server" Text="Submit" OnClick="btnSubmitModificationRequests_Click" />
    <div><%= termsandconditionsHTML %></div>
</div>
</form>
</body>
</html>
