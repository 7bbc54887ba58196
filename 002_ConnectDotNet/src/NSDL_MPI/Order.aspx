<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Order.aspx.cs" Inherits="Connect_DotNet.NSDL_MPI.Order" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Order</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <img id="imgpleasewait" runat="server" alt="Please wait" />
        <asp:Label ID="lblmsg" runat="server" Visible="false" />
        <table id="tblInput" runat="server">
            <tr><td><dx:ASPxLabel ID="ShLabel4" runat="server" Text="Name" /></td><td><asp:TextBox ID="txtName" runat="server" ReadOnly="true" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="Pledgor" /></td><td><dx:ASPxComboBox ID="cboPledgor" runat="server" /></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel2" runat="server" Text="Exchange" /></td><td>
                <dx:ASPxComboBox ID="cboExchange" runat="server"><asp:ListItem Text="NSE" Value="NSE" /><asp:ListItem Text="BSE" Value="BSE" /></dx:ASPxComboBox></td></tr>
            <tr id="trSegment" runat="server"><td><dx:ASPxLabel ID="ShLabel1" runat="server" Text="Segment" /></td><td>
                <dx:ASPxComboBox ID="cboSegment" runat="server"><asp:ListItem Text="CM" Value="CM" /><asp:ListItem Text="FO" Value="FO" /></dx:ASPxComboBox></td></tr>
            <tr id="trMethod" runat="server"><td><dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="Method" /></td><td>
                <dx:ASPxComboBox ID="cboMethod" runat="server"><asp:ListItem Text="Margin Pledge" Value="MP" /></dx:ASPxComboBox></td></tr>
            <tr><td><dx:ASPxLabel ID="ASPxLabel11" runat="server" Text="Pledgee" /></td><td><dx:ASPxComboBox ID="cboPledgee" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnMPIOrder" runat="server" Text="Submit" OnClick="btnMPIOrder_Click" />
        <asp:HiddenField ID="hdnRequestor" runat="server" />
        <asp:HiddenField ID="hdnUCC" runat="server" />
        <asp:HiddenField ID="hdnSubcd" runat="server" />
        <asp:HiddenField ID="hdnPledgorDpId" runat="server" />
        <asp:HiddenField ID="hdnPledgorDpCode" runat="server" />
        <asp:HiddenField ID="hdnPledgorClientId" runat="server" />
        <asp:HiddenField ID="hdnPledgeeClientId" runat="server" />
        <asp:HiddenField ID="hdnPledgeeDpId" runat="server" />
        <asp:HiddenField ID="hdnPledgeeDpCode" runat="server" />
        <input type="hidden" id="hdnOrderClick" runat="server" />
        <input type="hidden" id="hdnSecuritiesModalOpen" runat="server" />
        <asp:CheckBoxList ID="CheckBoxListSecurities" runat="server" />
        <asp:Button ID="btn99CustomOrderRequest" runat="server" Text="Order selected" OnClick="btn99CustomOrderRequest_Click" />
    </form>
    <form id="frmNSDL" method="post" action="<%= posturl %>">
        <input type="hidden" name="transactionType" value="<%= transactionType %>" />
        <input type="hidden" name="requestor" value="<%= requestor %>" />
        <input type="hidden" name="requestorId" value="<%= requestorId %>" />
        <input type="hidden" name="requestReference" value="<%= requestReference %>" />
        <input type="hidden" name="channel" value="<%= channel %>" />
        <input type="hidden" name="orderReqDtls" value="<%: orderReqDtls %>" />
        <input type="hidden" name="requestTime" value="<%= requestTime %>" />
        <input type="hidden" name="digitalSignature" value="<%= digitalSignature %>" />
    </form>
    <script>
        if (document.getElementById('hdnOrderClick').value == '1') document.getElementById('frmNSDL').submit();
    </script>
</body>
</html>
