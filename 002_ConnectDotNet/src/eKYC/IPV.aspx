<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="IPV.aspx.cs" Inherits="Connect_DotNet.eKYC.IPV" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>IPV</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <span id="spanNumberCode" runat="server"></span>
                <input type="hidden" id="hdnLatitude" runat="server" />
                <input type="hidden" id="hdnLongitude" runat="server" />
                <input type="hidden" id="hdnTimestamp" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>

    <p>Say the number above in the video. <video id="videoIPV" width="320" autoplay playsinline muted></video> or a video <input type="file" id="fileIPV" accept="video/*" /></p>
<p><button type="button" id="btnRecordIPV">Record</button> <button type="button" id="btnUploadIPV">Stop and upload</button> <button type="button" id="btnSendLink">Send the link to my mobile</button> <span id="spanIPVResult"></span></p>
</form>
<script>
onClick('btnRecordIPV', function () { ipvRecord('videoIPV'); byId('spanIPVResult').textContent = 'Recording...'; });
onClick('btnUploadIPV', function () { byId('spanIPVResult').textContent = 'Uploading...'; ipvUpload('fileIPV', function (t) { byId('spanIPVResult').textContent = t; }); });
onClick('btnSendLink', function () { postFlag('hdnBtnContinueClicked', 'Send', 'btnContinueClick'); });
fillLocation();
</script>
</body>
</html>
