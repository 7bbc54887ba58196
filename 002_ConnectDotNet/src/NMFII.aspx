<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NMFII.aspx.cs" Inherits="Connect_DotNet.NMFII" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>NMFII</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
