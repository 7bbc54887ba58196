<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="dematAccount.aspx.cs" Inherits="Connect_DotNet.ReActivation.dematAccount" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>dematAccount</title>
</head>
<body>
    <form id="form1" runat="server">
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
            <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
            <input type="hidden" id="hdnMsgModalOpen" runat="server" />
            <select id="selectDDPI" runat="server"></select>
            <div id="divdepositoryMsg" runat="server"></div>
            <div id="divdepositorycard" runat="server"></div>
            <div id="divDpDetailsHtml" runat="server"></div>
            <div id="divButton" runat="server"></div>
            <button type="button" id="btnContinue" runat="server">btnContinue</button>
            <div id="divAlertMsg" runat="server"></div>
            <div id="hFullName" runat="server"></div>
            <span id="spanDOB" runat="server"></span>
            <span id="spanPAN" runat="server"></span>
            <span id="spanAadhaar" runat="server"></span>
            <span id="spanMobile" runat="server"></span>
            <span id="spanEmail" runat="server"></span>
            <span id="spanAddress" runat="server"></span>
            <span id="spanBrokerName" runat="server"></span>
            <div id="divPreviousSteps" runat="server"></div>
            <a id="hlinkDigiLocker" runat="server"></a>
            <a id="hlinkAddress" runat="server"></a>
            <a id="hlinkCapturePhoto" runat="server"></a>
            <a id="hlinkIncomeProfile" runat="server"></a>
            <a id="hlinkTradingPreference" runat="server"></a>
            <a id="hlinkBankDetails" runat="server"></a>
            <a id="hlinkNomination" runat="server"></a>

    </form>
</body>
</html>
