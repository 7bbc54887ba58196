<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="uploadDocuments.aspx.cs" Inherits="Connect_DotNet.ReActivation.uploadDocuments" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>uploadDocuments</title>
</head>
<body>
    <form id="form1" runat="server">
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
            <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
            <input type="hidden" id="hdnMsgModalOpen" runat="server" />
            <asp:DropDownList ID="cmbIncomeProof" runat="server"></asp:DropDownList>
            <div id="divSignature" runat="server"></div>
            <div id="divPANfile" runat="server"></div>
            <div id="divAadhaarFile" runat="server"></div>
            <span id="spanAadhaarUploadNotes" runat="server"></span>
            <div id="divPhoto" runat="server"></div>
            <img id="ImgAadhaar" runat="server" alt="" />
            <img id="ImgLivePhotoCaptured" runat="server" alt="" />
            <div id="divPreviousSteps" runat="server"></div>
            <a id="hlinkDigiLocker" runat="server"></a>
            <a id="hlinkAddress" runat="server"></a>
            <a id="hlinkCapturePhoto" runat="server"></a>
            <a id="hlinkIncomeProfile" runat="server"></a>
            <a id="hlinkTradingPreference" runat="server"></a>
            <a id="hlinkBankDetails" runat="server"></a>
            <a id="hlinkNomination" runat="server"></a>
            <a id="hlinkDematAccount" runat="server"></a>
            <a id="hlinkAuthorizedRepresentative" runat="server"></a>

    </form>
</body>
</html>
