<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NseData.aspx.cs" Inherits="Connect_DotNet.NseData" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>NseData</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
