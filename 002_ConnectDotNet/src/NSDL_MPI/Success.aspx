<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Success.aspx.cs" Inherits="Connect_DotNet.NSDL_MPI.Success" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Success</title></head>
<body>
    <form id="form1" runat="server">
        <div id="divLoading" runat="server">Please wait...</div>
        <div id="divMsg" runat="server"></div>
        <a id="btnhBack" runat="server" visible="false">Back</a>
    </form>
</body>
</html>
