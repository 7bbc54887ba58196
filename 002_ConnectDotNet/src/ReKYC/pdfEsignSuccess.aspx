<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="pdfEsignSuccess.aspx.cs" Inherits="Connect_DotNet.ReKYC.pdfEsignSuccess" %>
<!DOCTYPE html>
<html><head runat="server"><title>pdfEsignSuccess</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<div id="divmsg" runat="server" visible="false">Signed: <span id="spanName" runat="server"></span> <span id="spanMsg" runat="server"></span>
<button type="button" id="btnDownloadApplicationPDF" runat="server">Download application</button>
<button type="button" id="btnDownloadKRAPDF" runat="server">Download KRA form</button></div>
<asp:Button ID="btnDownloadClick" runat="server" Text="btnDownloadClick" OnClick="btnDownloadClick_Click" />
<input type="hidden" id="hdnBtnDownloadClicked" runat="server" />
<asp:HiddenField ID="HiddenField1" runat="server" />
</form><script>
onClick('btnDownloadApplicationPDF', function () { postFlag('hdnBtnDownloadClicked', 'Application', 'btnDownloadClick'); });
onClick('btnDownloadKRAPDF', function () { postFlag('hdnBtnDownloadClicked', 'KRA', 'btnDownloadClick'); });
</script>
</body></html>
