<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="dematAccount.aspx.cs" Inherits="Connect_DotNet.eKYC.dematAccount" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Demat</title>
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
                <div id="divDematAccountSelect" runat="server"></div>
                <select id="selectOpenDematAccount" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <div id="divDepository" runat="server"></div>
                <select id="selectDepository" runat="server"></select>
                <select id="selectExistingDematAccount" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <div id="divExistingDematAccount" runat="server"></div>
                <input type="text" id="txtDPName" runat="server" />
                <input type="text" id="txtDPID" runat="server" />
                <input type="text" id="txtDPClientID" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="dpClientMasterAsyncFileUpload" runat="server" OnUploadedComplete="dpClientMasterAsyncFileUpload_UploadedComplete" />
                <span id="spanDPClientMasterAsyncFileUpload" runat="server"></span>
                <div id="divOtherDetails" runat="server"></div>
                <select id="selectDDPI" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <select id="selectAutomaticCredit" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <select id="selectInstructPledgeInstructions" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <select id="selectShareEmailRTA" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <select id="selectElectronicHoldingStatement" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <select id="selectDividendInterestDirectly" runat="server"><option value="Yes">Yes</option><option value="No">No</option></select>
                <input type="hidden" id="hdnDPTariffRadioValue" runat="server" />
                <div id="divDPTariffCharges" runat="server"></div>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <div id="divAlertInfoMsg" runat="server"></div>
                <div id="divDDPItermsandconditionsHTML" runat="server"></div>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
<script>
onClick('btnContinue', function () {
    var r = document.querySelector('#divDPTariffCharges input[type=radio]:checked');
    byId('hdnDPTariffRadioValue').value = r ? r.value : '';
    postFlag('hdnBtnContinueClicked', '', 'btnContinueClick');
});
</script>
</body>
</html>
