<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Lanrivia_ws.master.cs" Inherits="Connect_DotNet.digiLockerConnect" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>digiLockerConnect</title></head>
<body>
    <form id="form1" runat="server">
        <div id="divLoading" runat="server">Loading...</div>
    </form>
</body>
</html>
