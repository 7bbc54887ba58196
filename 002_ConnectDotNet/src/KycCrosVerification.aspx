<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="KycCrosVerification.aspx.cs" Inherits="Connect_DotNet.KycCrossVerification" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor" TagPrefix="ss" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>KycCrossVerification</title></head>
<body>
    <form id="frmKycCrossVer" runat="server">
        <ss:ucMessage ID="uc_Message" runat="server" />
        PAN <dx:ASPxTextBox ID="txtPan" runat="server" />
        Name <dx:ASPxTextBox ID="txtName" runat="server" />
        Mobile <dx:ASPxTextBox ID="txtStd" runat="server" /> <dx:ASPxTextBox ID="txtMobile" runat="server" />
        E-mail <dx:ASPxTextBox ID="txtEmail" runat="server" />
        <dx:ASPxButton ID="btnVerify" runat="server" Text="Verify" OnClick="btnVerify_Click" />
    </form>
</body>
</html>
