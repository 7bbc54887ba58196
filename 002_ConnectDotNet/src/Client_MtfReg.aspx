<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Client_MtfReg.aspx.cs" Inherits="Connect_DotNet.Client_MtfReg" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>Client_MtfReg</title></head>
<body>
    <form id="frmClMtfReg" runat="server">
        <asp:HiddenField ID="hdnIsAgreementPresent" runat="server" />
        <div id="divAgreement" runat="server"></div>
        <div id="divSubmit" runat="server">
            <dx:ASPxCheckBox ID="chkAgree" runat="server" Text="I agree" />
            <dx:ASPxButton ID="btnSubmit" runat="server" Text="Submit" />
        </div>
        <div id="divSuccessful" runat="server" visible="false">You are registered for MTF.</div>
    </form>
</body>
</html>
