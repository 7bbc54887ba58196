<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SignaturePad.aspx.cs" Inherits="Connect_DotNet.eKYC.SignaturePad" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Signature</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="btnSave" OnClick="btnSave_Click" />
            <asp:HiddenField ID="hfSignatureData" runat="server" />
            <asp:Label ID="lblMessage" runat="server" />
            <asp:Panel ID="pnlSaved" runat="server"></asp:Panel>
            <asp:Image ID="imgSaved" runat="server" />

    <p>Sign here: <canvas id="canvasSignature" width="400" height="150" style="border:1px solid #000;touch-action:none"></canvas> <button type="button" id="btnClearSignature">Clear</button></p>
</form>
<script>
var clearSignature = signaturePad('canvasSignature', 'hfSignatureData');
onClick('btnClearSignature', function () { clearSignature(); });
</script>
</body>
</html>
