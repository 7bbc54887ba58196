<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OrderNew.aspx.cs" Inherits="Connect_DotNet.RazorPay.OrderNew" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>OrderNew</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3 id="companyName" runat="server"></h3>
        <asp:Label ID="lblmsg" runat="server" Visible="false" />
        <div id="divClientCode" runat="server">Client Code <input type="text" id="txtClientCode" runat="server" /></div>
        <div id="divPaymentDetails" runat="server">
            Name <input type="text" id="txtName" runat="server" readonly="readonly" />
            Segment <asp:DropDownList ID="cboSegment" runat="server" />
            Bank <asp:DropDownList ID="cboBank" runat="server" />
            Amount <input type="text" id="txtAmount" runat="server" />
            <input type="radio" id="flexRadioNetBanking" name="flexRadio" runat="server" checked="true" /> Net Banking
            <span id="divPayUPI" runat="server"><input type="radio" id="flexRadioUPI" name="flexRadio" /> UPI</span>
        </div>
        <div id="divBankTransfer" runat="server"></div>
        <asp:HiddenField ID="hdnEmail" runat="server" />
        <asp:HiddenField ID="hdnMobile" runat="server" />
        <asp:HiddenField ID="hdnSubcd" runat="server" />
        <asp:HiddenField ID="hdnName" runat="server" />
        <input type="hidden" id="hdnRazorpayPaymentClick" runat="server" />
        <asp:Button ID="btnPay" runat="server" Text="GO" OnClick="btnPay_Click" />
        <script>
            var razorpay = { key: '<%= key %>', order_id: '<%= orderId %>', amount: '<%= orderAmount %>', method: '<%= orderMethod %>',
                virtual_account_id: '<%= virtual_account_id %>', virtual_account_no: '<%= virtual_account_no %>', virtual_account_ifsc: '<%= virtual_account_ifsc %>' };
        </script>
    </form>
</body>
</html>
