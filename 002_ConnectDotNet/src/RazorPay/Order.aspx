<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order.aspx.cs" Inherits="Connect_DotNet.RazorPay.Order" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Order</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="companyName" runat="server"></h3>
        <img id="imgpleasewait" runat="server" alt="Please wait" />
        <asp:Label ID="lblmsg" runat="server" Visible="false" />
        <table id="tblInput" runat="server">
            <tr id="trUserName" runat="server"><td><dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="Client Code" /></td><td><asp:TextBox ID="txtClientCode" runat="server" /></td></tr>
            <tr id="trName" runat="server"><td><dx:ASPxLabel ID="ShLabel4" runat="server" Text="Name" /></td><td><asp:TextBox ID="txtName" runat="server" ReadOnly="true" /></td></tr>
            <tr id="trSegment" runat="server"><td><dx:ASPxLabel ID="ShLabel1" runat="server" Text="Segment" /></td><td><dx:ASPxComboBox ID="cboSegment" runat="server" /></td></tr>
            <tr id="trMethod" runat="server"><td><dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="Method" /></td><td>
                <dx:ASPxComboBox ID="cboMethod" runat="server">
                    <asp:ListItem Text="Net Banking" Value="netbanking" />
                    <asp:ListItem Text="UPI" Value="upi" />
                    <asp:ListItem Text="Bank Transfer (NEFT/RTGS)" Value="banktransfer" />
                </dx:ASPxComboBox></td></tr>
            <tr id="trBank" runat="server"><td><dx:ASPxLabel ID="ShLabel5" runat="server" Text="Bank" /></td><td><dx:ASPxComboBox ID="cboBank" runat="server" /></td></tr>
            <tr id="trAmount" runat="server"><td><dx:ASPxLabel ID="ShLabel12" runat="server" Text="Amount" /></td><td><asp:TextBox ID="txtAmount" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnPayment" runat="server" Text="Go to Payment" OnClick="btnPayment_Click" /></td></tr>
        </table>
        <asp:HiddenField ID="hdnEmail" runat="server" />
        <asp:HiddenField ID="hdnMobile" runat="server" />
        <asp:HiddenField ID="hdnSubcd" runat="server" />
        <asp:HiddenField ID="hdnName" runat="server" />
        <input type="hidden" id="hdnRazorpayPaymentClick" runat="server" />
        <a id="btnNEFTRTGS" runat="server" href="#">NEFT / RTGS</a>
        <script>
            var razorpay = { key: '<%= key %>', order_id: '<%= orderId %>', amount: '<%= orderAmount %>',
                virtual_account_id: '<%= virtual_account_id %>', virtual_account_no: '<%= virtual_account_no %>', virtual_account_ifsc: '<%= virtual_account_ifsc %>' };
        </script>
    </form>
</body>
</html>
