<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddEdit_Trading_Member.aspx.cs" Inherits="Connect_DotNet.AddEdit_Trading_Member" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AddEdit_Trading_Member</title></head>
<body>
    <form id="frmTradingMemberAddEdit" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <dx:ASPxLabel ID="ShLabel2" runat="server" Text="Other SEBI registration no." /> <dx:ASPxTextBox ID="txtOtherSebiRegNo" runat="server" />
        <dx:ASPxLabel ID="ShLabel4" runat="server" Text="Name of the other trading member" /> <dx:ASPxTextBox ID="txtNameOtherTradingMember" runat="server" />
        <dx:ASPxLabel ID="ShLabel3" runat="server" Text="Client alias" /> <dx:ASPxTextBox ID="txtClientAlias" runat="server" />
    </form>
</body>
</html>
