<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="profile.aspx.cs" Inherits="Connect_DotNet.ReActivation.profile" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>profile</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <asp:RadioButtonList ID="rdblMaritalStatus" runat="server"></asp:RadioButtonList>
                <input type="text" id="txtAnnualIncome" runat="server" />
                <asp:DropDownList ID="cmbIncomeRange" runat="server"></asp:DropDownList>
                <input type="text" id="txtTradingExperience" runat="server" />
                <select id="selectOccupation" runat="server"></select>
                <input type="checkbox" id="checkPoliticallyExposed" runat="server" />
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <img id="ImgAadhaar" runat="server" alt="" />
                <img id="ImgLivePhotoCaptured" runat="server" alt="" />
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
                <span id="spanAadhaar" runat="server"></span>
                <span id="spanAddress" runat="server"></span>
                <a id="hlinkContact" runat="server"></a>
                <a id="hlinkDigiLocker" runat="server"></a>
                <a id="hlinkAddress" runat="server"></a>
                <a id="hlinkCapturePhoto" runat="server"></a>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
