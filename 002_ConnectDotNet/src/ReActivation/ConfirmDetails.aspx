<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConfirmDetails.aspx.cs" Inherits="Connect_DotNet.ReActivation.ConfirmDetails" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>ConfirmDetails</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <div id="paraTitle" runat="server"></div>
                <span id="spanLastTradeDt" runat="server"></span>
                <div id="divMain" runat="server"></div>
                <input type="text" id="txtPAN" runat="server" />
                <input type="text" id="txtUCC" runat="server" />
                <input type="text" id="txtName" runat="server" />
                <input type="text" id="txtMobile" runat="server" />
                <input type="text" id="txtEmail" runat="server" />
                <textarea id="txtAddress" runat="server"></textarea>
                <input type="text" id="txtAnualIncome" runat="server" />
                <div id="divProceedToAll" runat="server"></div>
                <span id="spanLastTradeDate" runat="server"></span>
                <div id="divButtons" runat="server"></div>
                <asp:Button ID="btnRequest" runat="server" Text="btnRequest" OnClick="btnRequest_Click" />
                <input type="hidden" id="hdnBtnRequestClicked" runat="server" />
                <div id="divOTP" runat="server"></div>
                <div id="msgOTPSentSuccessfully" runat="server"></div>
                <input type="text" id="txtMobileOTP" runat="server" />
                <input type="text" id="txtEmailOTP" runat="server" />
                <span id="spanDebugOTP" runat="server"></span>
                <div id="divErrorMsg" runat="server"></div>
                <span id="spanError" runat="server"></span>
                <div id="divLinkReKYCStatus" runat="server"></div>
                <a id="linkReKYCStatus" runat="server"></a>
                <input type="checkbox" id="optionMobile" runat="server" />
                <input type="checkbox" id="optionEmail" runat="server" />
                <input type="checkbox" id="optionAddress" runat="server" />
                <input type="checkbox" id="optionIncome" runat="server" />
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
