<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="capturePhoto.aspx.cs" Inherits="Connect_DotNet.eKYC.capturePhoto" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Photo</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <div id="divContinueNext" runat="server"></div>
                <div id="divCapturedPhoto" runat="server"></div>
                <img id="capturedImage" runat="server" alt="" />
                <span id="span1" runat="server"></span>
                <div id="divSaveButtons" runat="server"></div>
                <button type="button" id="btnSaveOnly" runat="server">btnSaveOnly</button>
                <button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <input type="hidden" id="hdnImage" runat="server" />
                <input type="hidden" id="hdnActualWidth" runat="server" />
                <input type="hidden" id="hdnActualHeight" runat="server" />
                <input type="hidden" id="hdnActualAspectRatio" runat="server" />
                <input type="hidden" id="hdnCaptureBoxWidth" runat="server" />
                <img id="ImgAadhaar" runat="server" alt="" />
                <img id="ImgLivePhotoCaptured" runat="server" alt="" />
                <span id="spanBrokerName" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
            </ContentTemplate>
        </asp:UpdatePanel>

    <p><video id="videoCamera" width="320" autoplay playsinline muted></video> or a photo <input type="file" id="filePhoto" accept="image/*" /></p>
<p><button type="button" id="btnCapture">Capture</button> <button type="button" id="btnReCapture">Capture again</button> <button type="button" id="btnSendLink">Send the link to my mobile</button> <button type="button" id="btnDone">Continue</button></p>
</form>
<script>
startCamera('videoCamera').catch(function () { });
onClick('btnCapture', function () { takePicture('videoCamera', 'filePhoto', function () { postFlag('hdnBtnContinueClicked', 'Capture', 'btnContinueClick'); }); });
onClick('btnReCapture', function () { postFlag('hdnBtnContinueClicked', 'ReCapture', 'btnContinueClick'); });
onClick('btnSendLink', function () { postFlag('hdnBtnContinueClicked', 'Send', 'btnContinueClick'); });
onClick('btnDone', function () { postFlag('hdnBtnContinueClicked', 'Done', 'btnContinueClick'); });
onClick('btnSaveOnly', function () { postFlag('hdnBtnContinueClicked', 'SaveOnly', 'btnContinueClick'); });
onClick('btnSaveContinue', function () { postFlag('hdnBtnContinueClicked', 'Save', 'btnContinueClick'); });
</script>
</body>
</html>
