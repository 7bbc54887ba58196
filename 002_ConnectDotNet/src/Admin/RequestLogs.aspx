<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RequestLogs.aspx.cs" Inherits="Connect_DotNet.Admin.RequestLog" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>RequestLogs</title></head>
<body>
    <form id="form1" runat="server">
        From <asp:TextBox ID="txtFrom" runat="server" /> To <asp:TextBox ID="txtTo" runat="server" />
        ReqId <asp:TextBox ID="txtReqId" runat="server" /> Script <asp:TextBox ID="txtScript" runat="server" />
        IP <asp:TextBox ID="txtIP" runat="server" />
        Error <asp:DropDownList ID="ddlError" runat="server">
            <asp:ListItem Text="All" Value="" /><asp:ListItem Text="Yes" Value="1" /><asp:ListItem Text="No" Value="0" />
        </asp:DropDownList>
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:GridView ID="gvLogs" runat="server" AllowPaging="true" PageSize="50" OnPageIndexChanging="gvLogs_PageIndexChanging" />
    </form>
</body>
</html>
