<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manuallyProcessing.aspx.cs" Inherits="Connect_DotNet.ReActivation.manuallyProcessing" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>manuallyProcessing</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <span id="spanAadhaarUploadNotes" runat="server"></span>
                <div id="strongPAN" runat="server"></div>
                <div id="strongAadhaar" runat="server"></div>
                <div id="divChangeNewAddress" runat="server"></div>
                <input type="text" id="txtAdd1" runat="server" />
                <input type="text" id="txtAdd2" runat="server" />
                <input type="text" id="txtAdd3" runat="server" />
                <input type="text" id="txtCity" runat="server" />
                <input type="text" id="txtPincode" runat="server" />
                <asp:DropDownList ID="cmbState" runat="server"></asp:DropDownList>
                <asp:DropDownList ID="cmbCountry" runat="server"></asp:DropDownList>
                <button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <div id="hFullName" runat="server"></div>
                <span id="spanUCC" runat="server"></span>
                <span id="spanPAN2" runat="server"></span>
                <span id="spanAadhaar2" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <span id="spanBrokerName" runat="server"></span>
                <span id="spanAadhaar" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
