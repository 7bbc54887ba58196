<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Nomination.aspx.cs" Inherits="Connect_DotNet.eKYC.Nomination" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Nomination</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <input type="hidden" id="hdnActivaTab" runat="server" />
                <select id="selectMakeNominees" runat="server"></select>
                <div id="divOptOutNominees" runat="server"></div>
                <div id="divNominees" runat="server"></div>
                <input type="hidden" id="hdnNomResidualPercent" runat="server" value="100" />
                <input type="hidden" id="hdnNominee1Share" runat="server" />
                <input type="hidden" id="hdnNominee2Share" runat="server" />
                <input type="hidden" id="hdnNominee3Share" runat="server" />
                <select id="selectNom1Prefix" runat="server"></select>
                <input type="text" id="txtNom1Name" runat="server" />
                <input type="text" id="txtNom1Relation" runat="server" />
                <asp:DropDownList ID="cmbNom1Relation" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom1Percent" runat="server" />
                <asp:CheckBox ID="chkbNom1AddSameAsApplicant" runat="server" AutoPostBack="true" OnCheckedChanged="chkbNom1AddSameAsApplicant_CheckedChanged" />
                <input type="text" id="txtNom1Add1" runat="server" />
                <input type="text" id="txtNom1Add2" runat="server" />
                <input type="text" id="txtNom1Add3" runat="server" />
                <input type="text" id="txtNom1City" runat="server" />
                <input type="text" id="txtNom1Pincode" runat="server" />
                <asp:DropDownList ID="cmbNom1State" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom1Country" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom1Mobile" runat="server" />
                <input type="text" id="txtNom1Email" runat="server" />
                <asp:DropDownList ID="cmbNom1IdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom1IDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom1DocAsyncFileUpload" runat="server" OnUploadedComplete="nom1DocAsyncFileUpload_UploadedComplete" />
                <span id="spannom1DocAsyncFileUpload" runat="server"></span>
                <input type="text" id="dtNom1DateofBirth" runat="server" />
                <input type="checkbox" id="chkNom1IsMinor" runat="server" />
                <select id="selectNom1MinorGuardianPrefix" runat="server"></select>
                <input type="text" id="txtNom1MinorGuardianName" runat="server" />
                <input type="text" id="txtNom1MinorGuardianRelation" runat="server" />
                <asp:DropDownList ID="cmbNom1MinorGuardianRelation" runat="server"></asp:DropDownList>
                <input type="checkbox" id="chkAddressSameAsNominee1" runat="server" />
                <input type="text" id="txtNom1MinorGuardianAdd1" runat="server" />
                <input type="text" id="txtNom1MinorGuardianAdd2" runat="server" />
                <input type="text" id="txtNom1MinorGuardianAdd3" runat="server" />
                <input type="text" id="txtNom1MinorGuardianCity" runat="server" />
                <input type="text" id="txtNom1MinorGuardianPincode" runat="server" />
                <asp:DropDownList ID="cmbNom1MinorGuardianState" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom1MinorGuardianCountry" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom1MinorGuardianMobile" runat="server" />
                <input type="text" id="txtNom1MinorGuardianEmail" runat="server" />
                <asp:DropDownList ID="cmbNom1MinorGuardianIdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom1MinorGuardianIDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom1MinorGuardianDocAsyncFileUpload" runat="server" OnUploadedComplete="nom1MinorGuardianDocAsyncFileUpload_UploadedComplete" />
                <span id="spannom1MinorGuardianDocAsyncFileUpload" runat="server"></span>
                <select id="selectNom2Prefix" runat="server"></select>
                <input type="text" id="txtNom2Name" runat="server" />
                <input type="text" id="txtNom2Relation" runat="server" />
                <asp:DropDownList ID="cmbNom2Relation" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom2Percent" runat="server" />
                <asp:CheckBox ID="chkbNom2AddSameAsApplicant" runat="server" AutoPostBack="true" OnCheckedChanged="chkbNom2AddSameAsApplicant_CheckedChanged" />
                <input type="text" id="txtNom2Add1" runat="server" />
                <input type="text" id="txtNom2Add2" runat="server" />
                <input type="text" id="txtNom2Add3" runat="server" />
                <input type="text" id="txtNom2City" runat="server" />
                <input type="text" id="txtNom2Pincode" runat="server" />
                <asp:DropDownList ID="cmbNom2State" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom2Country" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom2Mobile" runat="server" />
                <input type="text" id="txtNom2Email" runat="server" />
                <asp:DropDownList ID="cmbNom2IdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom2IDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom2DocAsyncFileUpload" runat="server" OnUploadedComplete="nom2DocAsyncFileUpload_UploadedComplete" />
                <span id="spannom2DocAsyncFileUpload" runat="server"></span>
                <input type="text" id="dtNom2DateofBirth" runat="server" />
                <input type="checkbox" id="chkNom2IsMinor" runat="server" />
                <select id="selectNom2MinorGuardianPrefix" runat="server"></select>
                <input type="text" id="txtNom2MinorGuardianName" runat="server" />
                <input type="text" id="txtNom2MinorGuardianRelation" runat="server" />
                <asp:DropDownList ID="cmbNom2MinorGuardianRelation" runat="server"></asp:DropDownList>
                <input type="checkbox" id="chkAddressSameAsNominee2" runat="server" />
                <input type="text" id="txtNom2MinorGuardianAdd1" runat="server" />
                <input type="text" id="txtNom2MinorGuardianAdd2" runat="server" />
                <input type="text" id="txtNom2MinorGuardianAdd3" runat="server" />
                <input type="text" id="txtNom2MinorGuardianCity" runat="server" />
                <input type="text" id="txtNom2MinorGuardianPincode" runat="server" />
                <asp:DropDownList ID="cmbNom2MinorGuardianState" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom2MinorGuardianCountry" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom2MinorGuardianMobile" runat="server" />
                <input type="text" id="txtNom2MinorGuardianEmail" runat="server" />
                <asp:DropDownList ID="cmbNom2MinorGuardianIdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom2MinorGuardianIDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom2MinorGuardianDocAsyncFileUpload" runat="server" OnUploadedComplete="nom2MinorGuardianDocAsyncFileUpload_UploadedComplete" />
                <span id="spannom2MinorGuardianDocAsyncFileUpload" runat="server"></span>
                <select id="selectNom3Prefix" runat="server"></select>
                <input type="text" id="txtNom3Name" runat="server" />
                <input type="text" id="txtNom3Relation" runat="server" />
                <asp:DropDownList ID="cmbNom3Relation" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom3Percent" runat="server" />
                <asp:CheckBox ID="chkbNom3AddSameAsApplicant" runat="server" AutoPostBack="true" OnCheckedChanged="chkbNom3AddSameAsApplicant_CheckedChanged" />
                <input type="text" id="txtNom3Add1" runat="server" />
                <input type="text" id="txtNom3Add2" runat="server" />
                <input type="text" id="txtNom3Add3" runat="server" />
                <input type="text" id="txtNom3City" runat="server" />
                <input type="text" id="txtNom3Pincode" runat="server" />
                <asp:DropDownList ID="cmbNom3State" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom3Country" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom3Mobile" runat="server" />
                <input type="text" id="txtNom3Email" runat="server" />
                <asp:DropDownList ID="cmbNom3IdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom3IDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom3DocAsyncFileUpload" runat="server" OnUploadedComplete="nom3DocAsyncFileUpload_UploadedComplete" />
                <span id="spannom3DocAsyncFileUpload" runat="server"></span>
                <input type="text" id="dtNom3DateofBirth" runat="server" />
                <input type="checkbox" id="chkNom3IsMinor" runat="server" />
                <select id="selectNom3MinorGuardianPrefix" runat="server"></select>
                <input type="text" id="txtNom3MinorGuardianName" runat="server" />
                <input type="text" id="txtNom3MinorGuardianRelation" runat="server" />
                <asp:DropDownList ID="cmbNom3MinorGuardianRelation" runat="server"></asp:DropDownList>
                <input type="checkbox" id="chkAddressSameAsNominee3" runat="server" />
                <input type="text" id="txtNom3MinorGuardianAdd1" runat="server" />
                <input type="text" id="txtNom3MinorGuardianAdd2" runat="server" />
                <input type="text" id="txtNom3MinorGuardianAdd3" runat="server" />
                <input type="text" id="txtNom3MinorGuardianCity" runat="server" />
                <input type="text" id="txtNom3MinorGuardianPincode" runat="server" />
                <asp:DropDownList ID="cmbNom3MinorGuardianState" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbNom3MinorGuardianCountry" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom3MinorGuardianMobile" runat="server" />
                <input type="text" id="txtNom3MinorGuardianEmail" runat="server" />
                <asp:DropDownList ID="cmbNom3MinorGuardianIdType" runat="server"></asp:DropDownList>
                <input type="text" id="txtNom3MinorGuardianIDNo" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="nom3MinorGuardianDocAsyncFileUpload" runat="server" OnUploadedComplete="nom3MinorGuardianDocAsyncFileUpload_UploadedComplete" />
                <span id="spannom3MinorGuardianDocAsyncFileUpload" runat="server"></span>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <div id="divAlertInfoMsg" runat="server"></div>
                <span id="spanAadhaarUploadNotes" runat="server"></span>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
<script>
// the shares typed and what is left of 100 %, or the opt-out, as the code-behind reads them
onClick('btnContinue', function () {
    var left = 100;
    [1, 2, 3].forEach(function (n) { var v = Number(byId('txtNom' + n + 'Percent').value) || 0; byId('hdnNominee' + n + 'Share').value = v; left -= v; });
    byId('hdnNomResidualPercent').value = left;
    postFlag('hdnBtnContinueClicked', byId('selectMakeNominees').value === 'No' ? 'Opt Out' : '', 'btnContinueClick');
});
</script>
</body>
</html>
