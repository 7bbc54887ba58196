<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="uploadDocuments.aspx.cs" Inherits="Connect_DotNet.ReKYC.uploadDocuments" %>
<!DOCTYPE html>
<html><head runat="server"><title>uploadDocuments</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<input type="hidden" id="hdnMsgModalOpen" runat="server" />
<h4 id="hFullName" runat="server"></h4> <span id="spanUCC" runat="server"></span> <span id="spanPAN" runat="server"></span> <span id="spanAadhaar" runat="server"></span> <span id="spanDOB" runat="server"></span>
<div id="divPreviousSteps" runat="server">
<a id="hlinkChooseParameters" runat="server">ChooseParameters</a>
<a id="hlinkContact" runat="server">Contact</a>
<a id="hlinkDigiLocker" runat="server">DigiLocker</a>
<a id="hlinkManuallyProcessing" runat="server">ManuallyProcessing</a>
<a id="hlinkCapturePhoto" runat="server">CapturePhoto</a>
<a id="hlinkIncomeProfile" runat="server">IncomeProfile</a>
<a id="hlinkTradingPreference" runat="server">TradingPreference</a>
<a id="hlinkBankDetails" runat="server">BankDetails</a>
<a id="hlinkNomination" runat="server">Nomination</a>
<a id="hlinkDematAccount" runat="server">DematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">AuthorizedRepresentative</a>
<span id="spanManuallyProcessing" runat="server"></span>
</div>
<div id="divPhoto" runat="server"><img id="ImgAadhaar" runat="server" /> <img id="ImgLivePhotoCaptured" runat="server" /></div>
<div id="divIncomeProof" runat="server">
<asp:DropDownList ID="cmbIncomeProof" runat="server"><asp:ListItem Value="Bank Statement">Bank Statement</asp:ListItem><asp:ListItem Value="Salary Slip">Salary Slip</asp:ListItem><asp:ListItem Value="ITR Acknowledgement">ITR Acknowledgement</asp:ListItem><asp:ListItem Value="Form 16">Form 16</asp:ListItem><asp:ListItem Value="Net Worth Certificate">Net Worth Certificate</asp:ListItem><asp:ListItem Value="Demat Holding Statement">Demat Holding Statement</asp:ListItem></asp:DropDownList>
<input type="file" name="IncomeProofFile" /> <input type="file" name="IncomeProofFile2" /> <span id="spanFileIncomeProof" runat="server"></span>
</div>
<div id="divSignature" runat="server"><input type="file" name="fileSignature" /> <span id="spanFileSignature" runat="server"></span></div>
<div id="divPANfile" runat="server"><input type="file" name="filePAN" /> <span id="spanFilePAN" runat="server"></span></div>
<div id="divAadhaarFile" runat="server"><input type="file" name="fileAadhaar" /> <input type="text" id="txtAadhaarNo" runat="server" /> <span id="spanFileAadhaar" runat="server"></span> <span id="spanAadhaarUploadNotes" runat="server"></span></div>
<asp:Button ID="btnContinueClick" runat="server" Text="Continue" OnClick="btnContinueClick_Click" />
</form></body></html>
