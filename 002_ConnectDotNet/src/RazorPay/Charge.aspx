<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Charge.aspx.cs" Inherits="Connect_DotNet.RazorPay.Charge" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Charge</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div id="divMsg" runat="server">
            <div id="divMainMsg" runat="server">
                <div id="divSuccessMsg" runat="server" style="display:none">Payment successful.</div>
                <div id="divErrorMsg" runat="server" style="display:none">Payment failed.</div>
            </div>
            <div id="divTransactionInfo" runat="server" style="display:none">
                Bank: <span id="spanBank" runat="server"></span>
                Order Id: <span id="spanOrderId" runat="server"></span>
                Payment Id: <span id="spanPaymentId" runat="server"></span>
                Amount: <span id="spanAmount" runat="server"></span>
            </div>
            <p id="footerMsg" runat="server"></p>
        </div>
    </form>
</body>
</html>
