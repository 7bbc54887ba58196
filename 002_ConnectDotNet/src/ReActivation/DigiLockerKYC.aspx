<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DigiLockerKYC.aspx.cs" Inherits="Connect_DotNet.ReActivation.DigiLockerKYC" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>DigiLockerKYC</title>
</head>
<body>
    <form id="form1" runat="server">
            <span id="spanBrokerName" runat="server"></span>
            <span id="spanPAN" runat="server"></span>
            <span id="spanName" runat="server"></span>
            <span id="spanAadhaar" runat="server"></span>
            <input type="hidden" id="hdnMsgModalOpen" runat="server" />

    </form>
</body>
</html>
