<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BankDetails.aspx.cs" Inherits="Connect_DotNet.ReActivation.BankDetails" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>BankDetails</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <div id="divChangeNewBank" runat="server">
                    <input type="text" id="txtBankIFSC" runat="server" />
                    <asp:Button ID="btnFindBank" runat="server" Text="Find" OnClick="btnFindBank_Click" />
                    <asp:DropDownList ID="cmbBanks" runat="server"></asp:DropDownList>
                    <input type="text" id="txtBankAccountNumber" runat="server" />
                    <input type="text" id="txtConfirmBankAccountNumber" runat="server" />
                </div>
                <div id="divBankValidation" runat="server">
                    <input type="hidden" id="hdnBankValidation" runat="server" />
                    <select id="selectBankVerificationType" runat="server"><option value="Cancelled Cheque">Cancelled Cheque</option><option value="Passbook">Passbook</option><option value="Bank Statement">Bank Statement</option></select>
                    <ajaxToolkit:AsyncFileUpload ID="bankVerificationAsyncFile" runat="server" OnUploadedComplete="bankVerificationAsyncFile_UploadedComplete" />
                    <span id="spanBankVerificationFileUpload" runat="server"></span>
                </div>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
                <span id="spanAadhaar" runat="server"></span>
                <span id="spanBrokerName" runat="server"></span>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <div id="divPreviousSteps" runat="server"></div>
                <a id="hlinkDigiLocker" runat="server"></a>
                <a id="hlinkAddress" runat="server"></a>
                <a id="hlinkCapturePhoto" runat="server"></a>
                <a id="hlinkIncomeProfile" runat="server"></a>
                <a id="hlinkTradingPreference" runat="server"></a>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
