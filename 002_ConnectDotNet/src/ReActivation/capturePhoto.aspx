<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="capturePhoto.aspx.cs" Inherits="Connect_DotNet.ReActivation.capturePhoto" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>capturePhoto</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <div id="divContinueNext" runat="server"></div>
                <div id="divCapturedPhoto" runat="server"></div>
                <img id="capturedImage" runat="server" alt="" />
                <span id="span1" runat="server"></span>
                <button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <input type="hidden" id="hdnImage" runat="server" />
                <input type="hidden" id="hdnActualWidth" runat="server" />
                <input type="hidden" id="hdnActualHeight" runat="server" />
                <input type="hidden" id="hdnActualAspectRatio" runat="server" />
                <input type="hidden" id="hdnCaptureBoxWidth" runat="server" />
                <img id="ImgAadhaar" runat="server" alt="" />
                <img id="ImgLivePhotoCaptured" runat="server" alt="" />
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
                <span id="spanAadhaar" runat="server"></span>
                <span id="spanAddress" runat="server"></span>
                <a id="hlinkDigiLocker" runat="server"></a>
                <a id="hlinkAddress" runat="server"></a>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
