<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="accountModification.Populate.aspx.cs" Inherits="Connect_DotNet.ReKYC.accountModification" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head><title>Account modification</title>
<script>
function alertModal(title, msg) { alert(title + (msg ? ': ' + msg : '')); }
function field(id) { return document.getElementById(id); }
// a change picked: its type (and value) in the hidden fields, posted back for the page to list it
function addChange(type, value) { field('hdnModType').value = type; if (value !== undefined) field('hdnModTypeValue').value = value; document.forms[0].submit(); }
function verificationThenAddBank(bankText) { addChange(bankText); }
function addUpdateMobileRequest() { addChange('Update Mobile'); }
function addUpdatEmailRequest() { addChange('Update Email'); }
// Send OTP and Verify post the same button: the hidden field tells the handler which step it is
var sendingOTP = false;
function sendOTP(hidden, button) { sendingOTP = true; field(hidden).value = 'Sent OTP'; field(button).click(); }
function verifyOTP(hidden) { if (!sendingOTP) field(hidden).value = 'Validate OTP'; }
function addNominee() { field('hdnNomineeMode').value = 'Add'; field('hdnAddNomineeValue').value = (parseInt(field('hdnNomineesAvailable').value || '0') + 1).toString(); addChange('Add Nominee'); }
// the nominee's ID files go up before the nominee is added, numbered after the nominees there are
function uploadNomineeFile() { field('hdnNomineeMode').value = 'Add'; field('hdnAddNomineeValue').value = field('hdnNomineesAvailable').value || '0'; document.forms[0].submit(); }
function removeNominee() { var no = field('removeNomineeNo').value; addChange('Remove Nominee', no + '#Nominee ' + no); }
function removeBank() { field('hdnRemoveBankAcNo').value = field('removeBankAcNo').value; addChange('Remove Bank'); }
function submitModificationRequests() {
    field('hdnBtnSubmitModificationRequestsClicked').value = '1';
    field('hdnTimestamp').value = new Date().toISOString();
    var post = function () { document.forms[0].submit(); };
    if (!navigator.geolocation) { post(); return; }
    navigator.geolocation.getCurrentPosition(function (p) { field('hdnLatitude').value = p.coords.latitude; field('hdnLongitude').value = p.coords.longitude; post(); }, post, { timeout: 5000 });
}
window.addEventListener('load', function () {
    var msg = field('hdnErrorMsgModalOpen');
    if (msg && msg.value) { var parts = msg.value.split('####'); alertModal(parts[0], parts[1]); msg.value = ''; }
});
</script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divErrorMsg" runat="server" style="display:none"><span id="spanError" runat="server"></span></div>
<div id="divMain" runat="server">
    <div id="divInstructionContent" runat="server"></div>
    <h3>Your details</h3>
    <p>Name <span id="spanName" runat="server"></span>, PAN <span id="spanPAN" runat="server"></span>, Aadhaar <span id="spanAadhaar" runat="server"></span>, broker <span id="spanBrokerName" runat="server"></span></p>
    <p>Mobile <span id="spanMobile" runat="server"></span>, e-mail <span id="spanEmail" runat="server"></span>, date of birth <span id="spanDateofBirth" runat="server"></span>, income <span id="spanIncomeRange" runat="server"></span></p>
    <p>Address <span id="spanAddress" runat="server"></span>; authorised representative <span id="spanAuthorizedRepresentative" runat="server"></span></p>
    <p>Banks <span id="spanBankDetails" runat="server" enableviewstate="false"></span>; nominees <span id="spanNomination" runat="server" enableviewstate="false"></span></p>
    <input type="text" id="txtName" runat="server" readonly="readonly" /> <input type="text" id="txtUCC" runat="server" readonly="readonly" /> <input type="text" id="txtPAN" runat="server" readonly="readonly" />

    <h3>Mobile</h3>
    <input type="text" id="txtMobileOld" runat="server" readonly="readonly" /> new <input type="text" id="txtMobile" runat="server" />
    <button type="button" id="btnSendMobileOTP" runat="server" onclick="sendOTP('hdnBtnUpdateMobileClicked', 'btnUpdateMobile')">Send OTP</button>
    OTP <input type="text" id="txtMobileOTP" runat="server" />
    <asp:Button ID="btnUpdateMobile" runat="server" Text="Verify mobile OTP" OnClientClick="verifyOTP('hdnBtnUpdateMobileClicked')" OnClick="btnUpdateMobile_Click" />

    <h3>E-mail</h3>
    <input type="text" id="txtEmailOld" runat="server" readonly="readonly" /> new <input type="text" id="txtEmail" runat="server" />
    <button type="button" id="btnSendEmailOTP" runat="server" onclick="sendOTP('hdnBtnUpdateEmailClicked', 'btnUpdateEmail')">Send OTP</button>
    OTP <input type="text" id="txtEmailOTP" runat="server" />
    <asp:Button ID="btnUpdateEmail" runat="server" Text="Verify e-mail OTP" OnClientClick="verifyOTP('hdnBtnUpdateEmailClicked')" OnClick="btnUpdateEmail_Click" />

    <h3>Address</h3>
    <textarea id="txtOldPermAddress" runat="server" readonly="readonly"></textarea> <textarea id="txtOldCorrAddress" runat="server" readonly="readonly"></textarea><br />
    <input type="text" id="txtAddress1" runat="server" /> <input type="text" id="txtAddress2" runat="server" /> <input type="text" id="txtAddress3" runat="server" />
    city <input type="text" id="txtAddressCity" runat="server" /> PIN <input type="text" id="txtAddressPincode" runat="server" />
    <asp:DropDownList ID="cmbAddressState" runat="server" /> <asp:DropDownList ID="cmbAddressCountry" runat="server" />
    proof <asp:DropDownList ID="cmbAddressProof" runat="server"><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Voter ID">Voter ID</asp:ListItem><asp:ListItem Value="Driving Licence">Driving Licence</asp:ListItem></asp:DropDownList><br />
    <label><input type="checkbox" id="chkCorrAddrSameAsPerm" runat="server" checked="checked" /> correspondence address the same</label><br />
    <input type="text" id="txtCorrAddress1" runat="server" /> <input type="text" id="txtCorrAddress2" runat="server" /> <input type="text" id="txtCorrAddress3" runat="server" />
    city <input type="text" id="txtCorrAddressCity" runat="server" /> PIN <input type="text" id="txtCorrAddressPincode" runat="server" />
    <asp:DropDownList ID="cmbCorrAddressState" runat="server" /> <asp:DropDownList ID="cmbCorrAddressCountry" runat="server" />
    proof <asp:DropDownList ID="cmbCorrAddressProof" runat="server"><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Voter ID">Voter ID</asp:ListItem><asp:ListItem Value="Driving Licence">Driving Licence</asp:ListItem></asp:DropDownList>
    <button type="button" onclick="addChange('Update Address')">Change address</button>

    <h3>Date of birth</h3>
    <input type="text" id="dtDateofBirthOld" runat="server" readonly="readonly" /> new (yyyy-mm-dd) <input type="text" id="dtDateofBirth" runat="server" />
    proof <asp:DropDownList ID="cmbDateofBirthProof" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem><asp:ListItem Value="Birth Certificate">Birth Certificate</asp:ListItem></asp:DropDownList>
    <button type="button" onclick="addChange('Update DOB')">Change date of birth</button>

    <h3>Income range</h3>
    <input type="text" id="txtCurrentIncome" runat="server" readonly="readonly" />
    <asp:DropDownList ID="cmbIncomeRange" runat="server"><asp:ListItem Value="01">Below 1 Lac</asp:ListItem><asp:ListItem Value="02">1-5 Lac</asp:ListItem><asp:ListItem Value="03">5-10 Lac</asp:ListItem><asp:ListItem Value="04">10-25 Lac</asp:ListItem><asp:ListItem Value="05">More than 25 Lac</asp:ListItem></asp:DropDownList>
    proof <asp:DropDownList ID="cmbIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
    <button type="button" onclick="addChange('Update Income Range')">Change income range</button>

    <h3>Bank accounts</h3>
    <dx:ASPxGridView ID="grdBanks" runat="server" OnHtmlRowCreated="grdBanks_HtmlRowCreated" />
    IFSC <input type="text" id="txtBankIFSC" runat="server" /> account no <input type="text" id="txtBankAcNo" runat="server" /> name <input type="text" id="txtBankAcName" runat="server" />
    <asp:Button ID="btnFindBank" runat="server" Text="Find bank" OnClick="btnFindBank_Click" />
    <asp:DropDownList ID="cmbBanks" runat="server" />
    <select id="selectBankType" runat="server"><option>Primary</option><option>Secondary</option></select>
    proof <select id="selectBankValidationType" runat="server"><option>Cancelled Cheque</option><option>Bank Statement</option></select>
    <ajaxToolkit:AsyncFileUpload ID="bankValidationAsyncFileUpload" runat="server" OnUploadedComplete="bankValidationAsyncFileUpload_UploadedComplete" />
    <button type="button" onclick="addChange('Add Bank')">Add bank account</button><br />
    account no <input type="text" id="txtPrimaryBankAcNo" runat="server" /> <button type="button" onclick="addChange('Set Primary Bank')">Make primary</button>
    account no <input type="text" id="removeBankAcNo" /> <button type="button" onclick="removeBank()">Remove</button>

    <h3>Nominees</h3>
    <dx:ASPxGridView ID="grdNominees" runat="server" />
    <button type="button" onclick="addChange('Opt out of Nomination')">Opt out of nomination</button>
    nominee no <input type="text" id="removeNomineeNo" /> <button type="button" onclick="removeNominee()">Remove nominee</button><br />
    <select id="selectNomPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select> name <input type="text" id="txtNomName" runat="server" />
    relation <input type="text" id="txtNomRelation" runat="server" /> share % <input type="text" id="txtNomPercent" runat="server" />
    <input type="text" id="txtNomAdd1" runat="server" /> <input type="text" id="txtNomAdd2" runat="server" /> <input type="text" id="txtNomAdd3" runat="server" />
    city <input type="text" id="txtNomCity" runat="server" /> PIN <input type="text" id="txtNomPincode" runat="server" />
    <asp:DropDownList ID="cmbNomState" runat="server" /> <asp:DropDownList ID="cmbNomCountry" runat="server" />
    mobile <input type="text" id="txtNomMobile" runat="server" /> phone <input type="text" id="txtNomPhone" runat="server" /> e-mail <input type="text" id="txtNomEmail" runat="server" />
    ID <asp:DropDownList ID="cmbNomIdType" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem></asp:DropDownList>
    <input type="text" id="txtNomIDNo" runat="server" /> date of birth <input type="text" id="dtNomDateofBirth" runat="server" />
    ID file <span onchange="uploadNomineeFile()"><ajaxToolkit:AsyncFileUpload ID="nomDocAsyncFileUpload" runat="server" OnUploadedComplete="nomDocAsyncFileUpload_UploadedComplete" /></span>
    <label><input type="checkbox" id="chkNomIsMinor" runat="server" /> minor</label><br />
    guardian <select id="selectNomMinorGuardianPrefix" runat="server"><option>Mr</option><option>Mrs</option><option>Ms</option></select> <input type="text" id="txtNomMinorGuardianName" runat="server" />
    relation <input type="text" id="txtNomMinorGuardianRelation" runat="server" />
    <input type="text" id="txtNomMinorGuardianAdd1" runat="server" /> <input type="text" id="txtNomMinorGuardianAdd2" runat="server" /> <input type="text" id="txtNomMinorGuardianAdd3" runat="server" />
    city <input type="text" id="txtNomMinorGuardianCity" runat="server" /> PIN <input type="text" id="txtNomMinorGuardianPincode" runat="server" />
    <asp:DropDownList ID="cmbNomMinorGuardianState" runat="server" /> <asp:DropDownList ID="cmbNomMinorGuardianCountry" runat="server" />
    mobile <input type="text" id="txtNomMinorGuardianMobile" runat="server" /> phone <input type="text" id="txtNomMinorGuardianPhone" runat="server" /> e-mail <input type="text" id="txtNomMinorGuardianEmail" runat="server" />
    ID <asp:DropDownList ID="cmbNomMinorGuardianIdType" runat="server"><asp:ListItem Value="PAN">PAN</asp:ListItem><asp:ListItem Value="Aadhaar">Aadhaar</asp:ListItem><asp:ListItem Value="Passport">Passport</asp:ListItem></asp:DropDownList>
    <input type="text" id="txtNomMinorGuardianIDNo" runat="server" />
    ID file <span onchange="uploadNomineeFile()"><ajaxToolkit:AsyncFileUpload ID="nomMinorGuardianDocAsyncFileUpload" runat="server" OnUploadedComplete="nomMinorGuardianDocAsyncFileUpload_UploadedComplete" /></span>
    <button type="button" onclick="addNominee()">Add nominee</button>

    <h3>Demat accounts</h3>
    DP id <input type="text" id="txtDPID" runat="server" /> client id <input type="text" id="txtDPClientID" runat="server" />
    client master <ajaxToolkit:AsyncFileUpload ID="dpClientMasterAsyncFileUpload" runat="server" OnUploadedComplete="dpClientMasterAsyncFileUpload_UploadedComplete" />
    <button type="button" onclick="addChange('Add DP')">Add DP account</button>
    <button type="button" onclick="addChange('Set Primary DP')">Make primary</button>
    <button type="button" onclick="addChange('Set Secondary DP')">Make secondary</button>

    <h3>DDPI</h3>
    <asp:RadioButtonList ID="rblDDPIAdditionRevocation" runat="server"><asp:ListItem Value="Addition">Addition</asp:ListItem><asp:ListItem Value="Revocation">Revocation</asp:ListItem></asp:RadioButtonList>
    <button type="button" onclick="addChange('DDPI')">Request DDPI</button>

    <h3>Segments</h3>
    <asp:CheckBoxList ID="chblSegments" runat="server" />
    derivatives income proof <asp:DropDownList ID="cmbDerivativesIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
    <button type="button" onclick="addChange('Update Segments')">Change segments</button>

    <h3>Authorised representative</h3>
    name <input type="text" id="authorizedRepresentativeName" runat="server" /> KYC no <input type="text" id="authorizedRepresentativeKYCNo" runat="server" />
    relation <input type="text" id="authorizedRepresentativeRelation" runat="server" /> father / spouse <input type="text" id="authorizedRepresentativeFatherSpouseName" runat="server" />
    mother <input type="text" id="authorizedRepresentativeMotherName" runat="server" /> date of birth <input type="text" id="authorizedRepresentativeDOB" runat="server" />
    <asp:DropDownList ID="cmbAuthorizedRepresentativeGender" runat="server"><asp:ListItem Value="M">Male</asp:ListItem><asp:ListItem Value="F">Female</asp:ListItem><asp:ListItem Value="O">Other</asp:ListItem></asp:DropDownList>
    nationality <input type="text" id="authorizedRepresentativeNationality" runat="server" /> <textarea id="authorizedRepresentativeAddress" runat="server"></textarea>
    mobile <input type="text" id="authorizedRepresentativeMobile" runat="server" /> e-mail <input type="text" id="authorizedRepresentativeEmail" runat="server" />
    PAN <input type="text" id="authorizedRepresentativePanCard" runat="server" /> Aadhaar <input type="text" id="authorizedRepresentativeAadhaar" runat="server" />
    <button type="button" onclick="addChange('Add Authorized Representative')">Add authorised representative</button>

    <h3>Your changes</h3>
    <dx:ASPxGridView ID="grdModificationRequests" runat="server" />
    <p>Proofs of the listed changes (read when you submit):</p>
    address <input type="file" id="AddressProofFile" runat="server" /> correspondence address <input type="file" id="corrAddressProofFile" runat="server" />
    date of birth <input type="file" name="DOBProofFile" /> income <input type="file" name="IncomeProofFile" /> <input type="file" name="IncomeProofFile2" />
    derivatives income <input type="file" name="derivativesIncomeProofFile" /> <input type="file" name="derivativesIncomeProofFile2" /><br />
    representative's photo <input type="file" name="authorizedRepresentativePassportSizePhotoFile" /> signature <input type="file" name="authorizedRepresentativeSignatureImageFile" />
    PAN <input type="file" name="authorizedRepresentativePANFile" /> Aadhaar <input type="file" name="authorizedRepresentativeAadhaarFile" />
    <div><%= termsandconditionsHTML %></div>
    <button type="button" id="btnSubmitAll" onclick="submitModificationRequests()">Submit and e-sign</button>
    <asp:Button ID="btnSubmitModificationRequests" runat="server" Text="Back to my details" OnClick="btnSubmitModificationRequests_Click" />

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
</div>
</form>
</body>
</html>
