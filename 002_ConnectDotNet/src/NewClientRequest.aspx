<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewClientRequest.aspx.cs" Inherits="Connect_DotNet.NewClientRequest" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>NewClientRequest</title></head>
<body>
    <form id="frmClientRequest" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
        <asp:HiddenField ID="hdnKycSource" runat="server" />
        <asp:HiddenField ID="hdnSubcd" runat="server" />
        <input type="hidden" id="hdnModalconfirmEntity" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
            <dx:ASPxButton ID="btnFromLead" runat="server" Text="From lead" />
            <dx:ASPxButton ID="btnIncomplete" runat="server" Text="Incomplete" />
            <dx:ASPxListBox ID="lstPendingClientList" runat="server" />
            <asp:Button ID="btnOk" runat="server" Text="OK" OnClick="btnOk_Click" />
            <dx:ASPxButton ID="btnNewRequest" runat="server" Text="New request" OnClick="btnNewRequest_Click" />
        </ContentTemplate></asp:UpdatePanel>
        <div id="divWizardFuelux" runat="server">
        <dx:ASPxCallbackPanel ID="PageSaveCallback" runat="server" OnCallback="PageSaveCallback_Callback">
            <dx:ASPxTextBox ID="txtName" runat="server" />
            <dx:ASPxComboBox ID="cboAccType" runat="server" />
            <dx:ASPxComboBox ID="cboBranches" runat="server" />
            <dx:ASPxTextBox ID="txtMobile" runat="server" />
            <dx:ASPxTextBox ID="txtEmail1" runat="server" />
            <dx:ASPxTextBox ID="txtAddress1" runat="server" />
            <dx:ASPxTextBox ID="txtAddress2" runat="server" />
            <dx:ASPxTextBox ID="txtAddress3" runat="server" />
            <dx:ASPxTextBox ID="txtPinCode" runat="server" />
            <dx:ASPxTextBox ID="txtCity" runat="server" />
            <dx:ASPxComboBox ID="cboState" runat="server" />
            <dx:ASPxComboBox ID="cboCountry" runat="server" />
            <dx:ASPxTextBox ID="txtPhone" runat="server" />
            <dx:ASPxTextBox ID="txtFax" runat="server" />
            <dx:ASPxCheckBox ID="chkIsResidanceAddressSame" runat="server" />
            <dx:ASPxTextBox ID="txtResidanceAddress1" runat="server" />
            <dx:ASPxTextBox ID="txtResidanceAddress2" runat="server" />
            <dx:ASPxTextBox ID="txtResidanceAddress3" runat="server" />
            <dx:ASPxTextBox ID="txtResidancePinCode" runat="server" />
            <dx:ASPxTextBox ID="txtResidanceCity" runat="server" />
            <dx:ASPxComboBox ID="cboResidanceState" runat="server" />
            <dx:ASPxComboBox ID="cboResidanceCountry" runat="server" />
            <dx:ASPxTextBox ID="txtResidancePhone" runat="server" />
            <dx:ASPxTextBox ID="txtResidanceFax" runat="server" />
            <dx:ASPxTextBox ID="txtForeignAddress1" runat="server" />
            <dx:ASPxTextBox ID="txtForeignAddress2" runat="server" />
            <dx:ASPxTextBox ID="txtForeignAddress3" runat="server" />
            <dx:ASPxTextBox ID="txtForeignPinCode" runat="server" />
            <dx:ASPxTextBox ID="txtForeignCity" runat="server" />
            <dx:ASPxTextBox ID="txtForeignState" runat="server" />
            <dx:ASPxComboBox ID="cboForeignCountry" runat="server" />
            <dx:ASPxTextBox ID="txtForeignPhone" runat="server" />
            <dx:ASPxTextBox ID="txtForeignFax" runat="server" />
            <dx:ASPxTextBox ID="txt2ndHolderName" runat="server" />
            <dx:ASPxTextBox ID="txt2ndHolderPAN" runat="server" />
            <dx:ASPxTextBox ID="txt3rdHolderName" runat="server" />
            <dx:ASPxTextBox ID="txt3rdHolderPAN" runat="server" />
            <dx:ASPxComboBox ID="cboAccHoldingMode" runat="server" />
            <dx:ASPxMemo ID="txtNotes" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerClientID" runat="server" />
            <dx:ASPxComboBox ID="cboCategoryofIntroducer" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerName" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerCategoryDescription" runat="server" />
            <dx:ASPxLabel ID="ASPxLabel3" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerAddress1" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerAddress2" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerAddress3" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerPinCode" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerCity" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerPhone" runat="server" />
            <dx:ASPxComboBox ID="cboIntroducerCountry" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerFatherOrSpouseName" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerRelationship" runat="server" />
            <dx:ASPxComboBox ID="cboIntroducerIdProof" runat="server" />
            <dx:ASPxTextBox ID="txtIntroducerIdNumber" runat="server" />
            <dx:ASPxDateEdit ID="dtIdExpiryDate" runat="server" />
            <dx:ASPxTextBox ID="txtCPName" runat="server" />
            <dx:ASPxTextBox ID="txtCPFatherSpouseName" runat="server" />
            <dx:ASPxTextBox ID="txtCPDesignation" runat="server" />
            <dx:ASPxTextBox ID="txtCPDin" runat="server" />
            <dx:ASPxTextBox ID="txtCPAddress" runat="server" />
            <dx:ASPxTextBox ID="txtCPCity" runat="server" />
            <dx:ASPxTextBox ID="txtCPPin" runat="server" />
            <dx:ASPxComboBox ID="cboCPState" runat="server" />
            <dx:ASPxComboBox ID="cboCPCountry" runat="server" />
            <dx:ASPxTextBox ID="txtCPPanNumber" runat="server" />
            <dx:ASPxTextBox ID="txtCPPhone" runat="server" />
            <dx:ASPxTextBox ID="txtCPEmail" runat="server" />
            <dx:ASPxTextBox ID="txtObligationLimit" runat="server" />
            <dx:ASPxComboBox ID="cboCtclSystems" runat="server" />
            <dx:ASPxTextBox ID="txtGrossExposureMarginPercent" runat="server" />
            <dx:ASPxComboBox ID="cboClientChoice" runat="server" />
            <dx:ASPxComboBox ID="cboContractType" runat="server" />
            <dx:ASPxCheckBox ID="chkClientTakesEConnect" runat="server" />
            <dx:ASPxComboBox ID="cboContractNumberingPattern" runat="server" />
            <dx:ASPxCheckBox ID="chkPrintPhysicalContract" runat="server" />
            <dx:ASPxTextBox ID="txtFNODailyExposureLimit" runat="server" />
            <dx:ASPxGridView ID="grdDP" runat="server" OnCustomCallback="grdDP_CustomCallback"></dx:ASPxGridView>
            <dx:ASPxComboBox ID="cboAgreeClientType" runat="server" />
            <dx:ASPxDateEdit ID="dtAgreeActiveDate" runat="server" />
            <dx:ASPxTextBox ID="txtAgreeMapinID" runat="server" />
            <dx:ASPxDateEdit ID="dtAgreeBusinessComentcementDate" runat="server" />
            <dx:ASPxTextBox ID="txtAgreeUidadhar" runat="server" />
            <dx:ASPxCheckBoxList ID="chbListAgreeSegments" runat="server" />
            <dx:ASPxCheckBox ID="chkRegFormRecived" runat="server" />
            <dx:ASPxComboBox ID="cboOrderLessThan1Laks" runat="server" />
            <dx:ASPxComboBox ID="cboClientSettingThrough" runat="server" />
            <dx:ASPxComboBox ID="cboClientPhotoIDProof" runat="server" />
            <dx:ASPxComboBox ID="cboClientAddressProof" runat="server" />
            <dx:ASPxTextBox ID="txtRegin" runat="server" />
            <dx:ASPxTextBox ID="txtPlace" runat="server" />
            <dx:ASPxTextBox ID="txtRegAuthority" runat="server" />
            <dx:ASPxDateEdit ID="dtRegDate" runat="server" />
            <dx:ASPxTextBox ID="txtRegPassportNumber" runat="server" />
            <dx:ASPxTextBox ID="txtRegPlace" runat="server" />
            <dx:ASPxDateEdit ID="dtRegDateFrom" runat="server" />
            <dx:ASPxDateEdit ID="dtRegDateTo" runat="server" />
            <dx:ASPxTextBox ID="txtRegPanNumber" runat="server" />
            <dx:ASPxTextBox ID="txtRegGrNumber" runat="server" />
            <dx:ASPxTextBox ID="txtRegRangeNumber" runat="server" />
            <dx:ASPxTextBox ID="txtRegLicenceNo" runat="server" />
            <dx:ASPxTextBox ID="txtRegLicencePlace" runat="server" />
            <dx:ASPxDateEdit ID="dtRegLicenceDateFrom" runat="server" />
            <dx:ASPxDateEdit ID="dtRegLicenceDateTo" runat="server" />
            <dx:ASPxTextBox ID="txtRegVoterIDNo" runat="server" />
            <dx:ASPxTextBox ID="txtRegVoterIDPlace" runat="server" />
            <dx:ASPxDateEdit ID="dtRegVoterIDDate" runat="server" />
            <dx:ASPxTextBox ID="txtRegRationCardNo" runat="server" />
            <dx:ASPxTextBox ID="txtRegRationCardPlace" runat="server" />
            <dx:ASPxDateEdit ID="dtRegRationCardDate" runat="server" />
            <dx:ASPxGridView ID="grdBankAccount" runat="server" OnCustomCallback="grdBankAccount_CustomCallback"><Columns><dx:GridViewDataTextColumn FieldName="AccountType" Caption="Account Type" /></Columns></dx:ASPxGridView>
            <dx:ASPxDateEdit ID="dtDOBOrIncorp" runat="server" />
            <dx:ASPxDateEdit ID="dtMarriageAniversary" runat="server" />
            <dx:ASPxComboBox ID="cboGender" runat="server" />
            <dx:ASPxComboBox ID="cboLanguage" runat="server" />
            <dx:ASPxTextBox ID="txtOtherOccasions" runat="server" />
            <dx:ASPxTextBox ID="txtOtherOccasionsType" runat="server" />
            <dx:ASPxDateEdit ID="dtOccasion" runat="server" />
            <dx:ASPxComboBox ID="cboPerAnnualIncome" runat="server" />
            <dx:ASPxGridView ID="grdAnnualIncome" runat="server" OnCustomCallback="grdAnnualIncome_CustomCallback"></dx:ASPxGridView>
            <dx:ASPxCheckBox ID="chkSpecialCategory" runat="server" />
            <dx:ASPxComboBox ID="cboRiskProfile" runat="server" />
            <dx:ASPxComboBox ID="cboCscDetails" runat="server" />
            <dx:ASPxDateEdit ID="dtAppDate" runat="server" />
            <dx:ASPxTextBox ID="txtAppNo" runat="server" />
            <dx:ASPxComboBox ID="cboAppStatus" runat="server" />
            <dx:ASPxComboBox ID="cboMaritalStatus" runat="server" />
            <dx:ASPxComboBox ID="cboCompanyStatus" runat="server" />
            <dx:ASPxTextBox ID="txtCompanyStatusOther" runat="server" />
            <dx:ASPxComboBox ID="cboAnnualIncome" runat="server" />
            <dx:ASPxDateEdit ID="dtIncomeDate" runat="server" />
            <dx:ASPxComboBox ID="cboPanProofAttached" runat="server" />
            <dx:ASPxComboBox ID="cboPanEmempted" runat="server" />
            <dx:ASPxComboBox ID="cboPanExemptCat" runat="server" />
            <dx:ASPxComboBox ID="cboPanEmemptProof" runat="server" />
            <dx:ASPxComboBox ID="cboDocVeri" runat="server" />
            <dx:ASPxComboBox ID="cboCorresDoc" runat="server" />
            <dx:ASPxComboBox ID="cboPermDoc" runat="server" />
            <dx:ASPxComboBox ID="cboSameAsCorres" runat="server" />
            <dx:ASPxComboBox ID="cboCorresState" runat="server" />
            <dx:ASPxComboBox ID="cboPermState" runat="server" />
            <dx:ASPxLabel ID="ASPxLabel46" runat="server" />
            <dx:ASPxComboBox ID="cboCorresCountry" runat="server" />
            <dx:ASPxComboBox ID="cboPermCountry" runat="server" />
            <dx:ASPxComboBox ID="cboIdentityProof" runat="server" />
            <dx:ASPxTextBox ID="txtIdentityProofOther" runat="server" />
            <dx:ASPxTextBox ID="txtCorresRefId" runat="server" />
            <dx:ASPxDateEdit ID="dtCorresRefIdDate" runat="server" />
            <dx:ASPxTextBox ID="txtPermRefId" runat="server" />
            <dx:ASPxDateEdit ID="dtPermRefIdDate" runat="server" />
            <dx:ASPxDateEdit ID="dtIpvDate" runat="server" />
            <dx:ASPxTextBox ID="txtIpvName" runat="server" />
            <dx:ASPxTextBox ID="txtIpvDesignation" runat="server" />
            <dx:ASPxTextBox ID="txtIpvOrganisation" runat="server" />
            <dx:ASPxComboBox ID="cboNationality" runat="server" />
            <dx:ASPxComboBox ID="cboNationalityOthers" runat="server" />
            <dx:ASPxTextBox ID="txtNetWorth" runat="server" />
            <dx:ASPxDateEdit ID="dtNetWorthDate" runat="server" />
            <dx:ASPxTextBox ID="txtOccupationAll" runat="server" />
            <dx:ASPxTextBox ID="txtIncorporation" runat="server" />
            <dx:ASPxTextBox ID="txtOtherInfo" runat="server" />
            <dx:ASPxComboBox ID="cboStateCity" runat="server" />
            <dx:ASPxComboBox ID="cboRelations" runat="server" />
            <dx:ASPxTextBox ID="txtInternalRefNo" runat="server" />
            <dx:ASPxComboBox ID="cboPep" runat="server" />
            <dx:ASPxComboBox ID="cboOccupations" runat="server" />
            <dx:ASPxTextBox ID="txtOthersFatherSpouseName" runat="server" />
            <dx:ASPxTextBox ID="txtOthersEmployerName" runat="server" />
            <dx:ASPxTextBox ID="txtGuardianName" runat="server" />
            <dx:ASPxComboBox ID="cboClientOfTM" runat="server" />
            <dx:ASPxComboBox ID="cboClientHaveAccount" runat="server" />
            <dx:ASPxComboBox ID="cboRelationWith" runat="server" />
            <dx:ASPxTextBox ID="txtTmDirectorName" runat="server" />
            <dx:ASPxTextBox ID="txtTmDirectorRelation" runat="server" />
            <dx:ASPxComboBox ID="cboHaveOtherAcount" runat="server" />
            <dx:ASPxTextBox ID="txtFamilyGroupCode" runat="server" />
            <dx:ASPxComboBox ID="cboSettlementMode" runat="server" />
            <dx:ASPxGridView ID="grdScanImage" runat="server" OnCustomCallback="grdScanImage_CustomCallback"></dx:ASPxGridView>
        </dx:ASPxCallbackPanel>
        </div>
    </form>
</body>
</html>
