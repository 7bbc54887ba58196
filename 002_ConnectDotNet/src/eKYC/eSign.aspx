<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="eSign.aspx.cs" Inherits="Connect_DotNet.eKYC.eSign" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>eSign</title>
    <script src="../Scripts/views.js"></script>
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

    <p><button type="button" id="btnGenerate">Generate the application</button> <button type="button" id="btnPreview">Preview</button> <button type="button" id="btnESign">Continue to eSign</button></p>
</form>
<script>
fillLocation();
onClick('btnGenerate', function () { fillLocation(function () { postFlag('hdnBtnContinueClicked', '0', 'btnContinueClick'); }); });
onClick('btnPreview', function () { postFlag('hdnBtnContinueClicked', '1', 'btnContinueClick'); });
onClick('btnESign', function () { postFlag('hdnBtnContinueClicked', '2', 'btnContinueClick'); });
</script>
</body>
</html>
