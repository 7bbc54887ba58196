<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="IPV.aspx.cs" Inherits="Connect_DotNet.eKYC.IPV" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>IPV</title>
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

    </form>
</body>
</html>
