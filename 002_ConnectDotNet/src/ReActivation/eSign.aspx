<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="eSign.aspx.cs" Inherits="Connect_DotNet.ReActivation.eSign" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>eSign</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
        <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
        <input type="hidden" id="hdnMsgModalOpen" runat="server" />
        <div id="divReloadPage" runat="server"></div>
        <div id="divMainModalContent" runat="server"></div>
        <div id="divLoading" runat="server"></div>
        <div id="divtermsandconditionsHTML" runat="server"></div>
        <input type="hidden" id="hdnLatitude" runat="server" />
        <input type="hidden" id="hdnLongitude" runat="server" />
        <input type="hidden" id="hdnTimestamp" runat="server" />
        <a id="hlinkContact" runat="server"></a>
        <a id="hlinkDigiLocker" runat="server"></a>
        <a id="hlinkAddress" runat="server"></a>
        <a id="hlinkCapturePhoto" runat="server"></a>
        <a id="hlinkIncomeProfile" runat="server"></a>
        <a id="hlinkTradingPreference" runat="server"></a>
        <a id="hlinkBankDetails" runat="server"></a>
        <a id="hlinkNomination" runat="server"></a>
        <a id="hlinkDematAccount" runat="server"></a>
        <a id="hlinkAuthorizedRepresentative" runat="server"></a>
        <a id="hlinkUploadDocuments" runat="server"></a>
    </form>
</body>
</html>
