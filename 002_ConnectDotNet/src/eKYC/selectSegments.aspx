<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="selectSegments.aspx.cs" Inherits="Connect_DotNet.eKYC.selectSegments" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Select Segments</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="divCheckEquity" runat="server"><input type="checkbox" id="checkEquity" runat="server" value="EQ" /> Equity <span id="spanEquityExchange" runat="server"></span></div>
        <div id="divCheckDerivative" runat="server"><input type="checkbox" id="checkDerivative" runat="server" value="FO" /> Derivative <span id="spanDerivativeExchange" runat="server"></span></div>
        <div id="divCheckCurrency" runat="server"><input type="checkbox" id="checkCurrency" runat="server" value="CD" /> Currency <span id="spanCurrencyExchange" runat="server"></span></div>
        <div id="divCheckCommodity" runat="server"><input type="checkbox" id="checkCommodity" runat="server" value="COMM" /> Commodity <span id="spanCommodityExchange" runat="server"></span></div>
        <div id="divCheckMF" runat="server"><input type="checkbox" id="checkMF" runat="server" value="MF" /> MF <span id="spanMFExchange" runat="server"></span></div>
        <div id="divCheckSLB" runat="server"><input type="checkbox" id="checkSLB" runat="server" value="SLB" /> SLB <span id="spanSLBExchange" runat="server"></span></div>
        <asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
    </form>
</body>
</html>
