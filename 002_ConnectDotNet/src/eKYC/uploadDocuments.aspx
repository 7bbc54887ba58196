<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="uploadDocuments.aspx.cs" Inherits="Connect_DotNet.eKYC.uploadDocuments" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Documents</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
            <div id="hFullName" runat="server"></div>
            <span id="spanDOB" runat="server"></span>
            <span id="spanMobile" runat="server"></span>
            <span id="spanEmail" runat="server"></span>
            <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
            <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
            <input type="hidden" id="hdnMsgModalOpen" runat="server" />
            <div id="divIncomeProof" runat="server"></div>
            <input type="hidden" id="hdnIncomeProofFile" runat="server" />
            <asp:DropDownList ID="cmbIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
            <input type="file" name="IncomeProofFile" />
            <input type="file" name="IncomeProofFile2" />
            <input type="file" name="fileSignature" />
            <input type="file" name="filePAN" />
            <input type="file" name="fileAadhaar" />
            <div id="divSignature" runat="server"></div>
            <div id="divPANfile" runat="server"></div>
            <div id="divAadhaarFile" runat="server"></div>
            <span id="spanAadhaarUploadNotes" runat="server"></span>
            <div id="divNoteAadhaarUpload" runat="server"></div>
            <img id="ImgAadhaar" runat="server" alt="" />
            <img id="ImgLivePhotoCaptured" runat="server" alt="" />

    </form>
</body>
</html>
