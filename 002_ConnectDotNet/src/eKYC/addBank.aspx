<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="addBank.2.aspx.cs" Inherits="Connect_DotNet.eKYC.addBank" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Bank</title>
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
                <input type="text" id="txtBankIFSC" runat="server" />
                <asp:Button ID="btnFindBank" runat="server" Text="Find" OnClick="btnFindBank_Click" />
                <div id="divSelectBank" runat="server">
                    <asp:DropDownList ID="cmbBanks" runat="server"></asp:DropDownList>
                </div>
                <div id="divEnterBankDetails" runat="server">
                    <input type="text" id="txtBank" runat="server" />
                    <input type="text" id="txtBankMICR" runat="server" />
                </div>
                <input type="text" id="txtBankAccountNumber" runat="server" />
                <input type="password" id="txtConfirmBankAccountNumber" runat="server" />
                <input type="hidden" id="hdnBankValidation" runat="server" />
                <div id="divBankValidation" runat="server">
                    <select id="selectBankVerificationType" runat="server"><option value="Cancelled Cheque">Cancelled Cheque</option><option value="Passbook">Passbook</option><option value="Bank Statement">Bank Statement</option></select>
                    <ajaxToolkit:AsyncFileUpload ID="bankVerificationAsyncFile" runat="server" OnUploadedComplete="bankVerificationAsyncFile_UploadedComplete" />
                    <span id="spanBankVerificationFileUpload" runat="server"></span>
                </div>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divTerms" runat="server"></div>
                <div id="divAlertMsg" runat="server"></div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body>
</html>
