<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="selectSegments.aspx.cs" Inherits="Connect_DotNet.eKYC.selectSegments" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Select Segments</title>
</head>
<body>
    <form id="form1" runat="server">
            <input type="checkbox" id="checkEquity" runat="server" />
            <input type="checkbox" id="checkDerivative" runat="server" />
            <input type="checkbox" id="checkCurrency" runat="server" />
            <input type="checkbox" id="checkCommodity" runat="server" />
            <input type="checkbox" id="checkMF" runat="server" />
            <input type="checkbox" id="checkSLB" runat="server" />
            <div id="divCheckEquity" runat="server"></div>
            <div id="divCheckDerivative" runat="server"></div>
            <div id="divCheckCurrency" runat="server"></div>
            <div id="divCheckCommodity" runat="server"></div>
            <div id="divCheckMF" runat="server"></div>
            <div id="divCheckSLB" runat="server"></div>
            <span id="spanEquityExchange" runat="server"></span>
            <span id="spanDerivativeExchange" runat="server"></span>
            <span id="spanCurrencyExchange" runat="server"></span>
            <span id="spanCommodityExchange" runat="server"></span>
            <span id="spanMFExchange" runat="server"></span>
            <span id="spanSLBExchange" runat="server"></span>
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />

    </form>
</body>
</html>
