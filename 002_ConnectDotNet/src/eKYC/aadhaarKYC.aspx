<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="aadhaarKYC.aspx.cs" Inherits="Connect_DotNet.eKYC.aadhaarKYC" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Aadhaar</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <input type="hidden" id="hdnMsgModalOpen" runat="server" />
                <input type="hidden" id="hdnDetailsModalOpen" runat="server" />
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <span id="spanPAN" runat="server"></span>
                <span id="spanName" runat="server"></span>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <span id="spanManuallyProcessing" runat="server"></span>
                <span id="spanBrokerName" runat="server"></span>
                <div id="divAlertMsg" runat="server"></div>
                <div id="divAadhaarDetails" runat="server"></div>
                <div id="aadhaarName" runat="server"></div>
                <div id="aadhaarNumber" runat="server"></div>
                <div id="aadhaarDOB" runat="server"></div>
                <div id="aadhaarGender" runat="server"></div>
                <div id="aadhaarAddress" runat="server"></div>
                <img id="aadhaarPhoto" runat="server" alt="" />
                <div id="divPANDetails" runat="server"></div>
                <div id="panName" runat="server"></div>
                <div id="panNumber" runat="server"></div>
                <div id="panStatus" runat="server"></div>
                <div id="panDOB" runat="server"></div>
                <div id="panGender" runat="server"></div>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', byId('hdnDetailsModalOpen').value === 'Show' ? 'ConfirmDetails' : 'DigiLocker', 'btnContinueClick'); });
</script>
</body>
</html>
