<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="test.aspx.cs" Inherits="Connect_DotNet.ReKYC.test" %>
<!DOCTYPE html>
<html><head runat="server"><title>test</title></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
</form>
</body></html>
