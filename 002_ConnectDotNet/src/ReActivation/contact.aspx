<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="contact.aspx.cs" Inherits="Connect_DotNet.ReActivation.contact" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>contact</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnRequest" runat="server" Text="btnRequest" OnClick="btnRequest_Click" />
                <input type="hidden" id="hdnBtnRequestClicked" runat="server" />
                <div id="divMobile" runat="server"></div>
                <input type="text" id="txtMobile" runat="server" />
                <div id="divMobileNew" runat="server"></div>
                <input type="text" id="txtMobileNew" runat="server" />
                <div id="divEmail" runat="server"></div>
                <input type="text" id="txtEmail" runat="server" />
                <div id="divEmailNew" runat="server"></div>
                <input type="text" id="txtEmailNew" runat="server" />
                <div id="divButton" runat="server"></div>
                <small id="smMsg" runat="server"></small>
                <button type="button" id="btnSendOTP" runat="server">btnSendOTP</button>
                <div id="divOTP" runat="server"></div>
                <div id="msgOTPSentSuccessfully" runat="server"></div>
                <input type="text" id="txtMobileOTP" runat="server" />
                <input type="text" id="txtEmailOTP" runat="server" />
                <span id="spanDebugOTP" runat="server"></span>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
