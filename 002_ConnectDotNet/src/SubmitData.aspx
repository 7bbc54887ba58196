<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SubmitData.aspx.cs" Inherits="Connect_DotNet.SubmitData" %>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Payment</title></head>
<body>
    <asp:Label ID="Label1" runat="server" /><asp:Label ID="Label2" runat="server" />
    <form id="nonseamless" method="post" name="redirect" action="https://secure.ccavenue.com/transaction/transaction.do?command=initiateTransaction">
        <input type="hidden" id="encRequest" name="encRequest" value="<%=strEncRequest%>" />
        <input type="hidden" name="access_code" id="access_code" value="<%=strAccessCode%>" />
        <input type="submit" value="Pay" />
    </form>
</body>
</html>
