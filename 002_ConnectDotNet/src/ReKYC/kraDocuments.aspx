<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="kraDocuments.aspx.cs" Inherits="Connect_DotNet.ReKYC.kraDocuments" %>
<!DOCTYPE html>
<html>
<head><title>KRA documents</title><script src="../Scripts/views.js"></script></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
  Name <input type="text" id="txtName" runat="server" />
  <div id="divPANcard" runat="server">PAN <input type="file" id="filePAN" name="filePAN" /></div>
  <div id="divPhoto" runat="server">Photo <input type="file" id="filePhoto" name="filePhoto" />
    <img id="ImgLivePhotoCaptured" runat="server" alt="" /></div>
  <div id="divAadhaar" runat="server">Aadhaar <input type="file" id="fileAadhaar" name="fileAadhaar" />
    <img id="ImgAadhaar" runat="server" alt="" /></div>
  Signature <input type="file" id="fileSignature" name="fileSignature" />
  <div><%= termsandconditionsHTML %></div>
  <input type="hidden" id="hdnDigiLockerDocs" runat="server" />
  <input type="hidden" id="hdnMsgModalOpen" runat="server" />
  <asp:Button ID="btnSubmitRequest" runat="server" Text="Submit" OnClick="btnSubmitRequest_Click" />
  <div id="divLoading" runat="server" style="display:none">Please wait…</div>
</form>
</body>
</html>
