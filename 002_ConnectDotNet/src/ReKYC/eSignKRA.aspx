<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="eSignKRA.aspx.cs" Inherits="Connect_DotNet.ReKYC.eSignKRA" %>
<!DOCTYPE html>
<html><head runat="server"><title>eSignKRA</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<input type="hidden" id="hdnMsgModalOpen" runat="server" />
</form>
<script>if (!sessionStorage.getItem(location.search)) { sessionStorage.setItem(location.search, "1"); document.getElementById("btnContinueClick").click(); }</script>
</body></html>
