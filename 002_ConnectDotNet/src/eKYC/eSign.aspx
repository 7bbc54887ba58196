<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="eSign.aspx.cs" Inherits="Connect_DotNet.eKYC.eSign" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>eSign</title>
</head>
<body>
    <form id="form1" runat="server">
            <div id="divPreviewPDF" runat="server"></div>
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

    </form>
</body>
</html>
