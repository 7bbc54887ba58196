<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SignaturePad.aspx.cs" Inherits="Connect_DotNet.eKYC.SignaturePad" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Signature</title>
</head>
<body>
    <form id="form1" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="btnSave" OnClick="btnSave_Click" />
            <asp:HiddenField ID="hfSignatureData" runat="server" />
            <asp:Label ID="lblMessage" runat="server" />
            <asp:Panel ID="pnlSaved" runat="server"></asp:Panel>
            <asp:Image ID="imgSaved" runat="server" />

    </form>
</body>
</html>
