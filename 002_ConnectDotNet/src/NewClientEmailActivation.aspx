<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewClientEmailActivation.aspx.cs" Inherits="Connect_DotNet.NewClientEmailActivation" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>NewClientEmailActivation</title></head>
<body>
    <form id="form1" runat="server">
        <div id="diverror" runat="server" visible="false"><span id="msgError" runat="server"></span></div>
        <div id="divsuccess" runat="server"><span id="msgsuccess" runat="server"></span></div>
    </form>
</body>
</html>
