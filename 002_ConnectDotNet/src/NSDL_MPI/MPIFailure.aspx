<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MPIFailure.aspx.cs" Inherits="Connect_DotNet.NSDL_MPI.failure" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>MPIFailure</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
