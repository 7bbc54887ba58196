<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AmfiData.aspx.cs" Inherits="Connect_DotNet.AmfiData" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AmfiData</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
