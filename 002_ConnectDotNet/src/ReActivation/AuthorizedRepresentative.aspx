<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AuthorizedRepresentative.aspx.cs" Inherits="Connect_DotNet.ReActivation.AuthorizedRepresentative" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>AuthorizedRepresentative</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <input type="text" id="authorizedRepresentativeName" runat="server" />
                <input type="text" id="authorizedRepresentativeKYCNo" runat="server" />
                <input type="text" id="authorizedRepresentativeRelation" runat="server" />
                <input type="text" id="authorizedRepresentativeFatherSpouseName" runat="server" />
                <input type="text" id="authorizedRepresentativeMotherName" runat="server" />
                <input type="text" id="authorizedRepresentativeDOB" runat="server" />
                <asp:DropDownList ID="cmbAuthorizedRepresentativeGender" runat="server"></asp:DropDownList>
                <input type="text" id="authorizedRepresentativeNationality" runat="server" />
                <textarea id="authorizedRepresentativeAddress" runat="server"></textarea>
                <input type="text" id="authorizedRepresentativeMobile" runat="server" />
                <input type="text" id="authorizedRepresentativeEmail" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="authorizedRepresentativePassportSizePhotoFile" runat="server" OnUploadedComplete="authorizedRepresentativePassportSizePhotoFile_UploadedComplete" />
                <ajaxToolkit:AsyncFileUpload ID="authorizedRepresentativeSignatureImageFile" runat="server" OnUploadedComplete="authorizedRepresentativeSignatureImageFile_UploadedComplete" />
                <input type="text" id="authorizedRepresentativePanCard" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="authorizedRepresentativePANFile" runat="server" OnUploadedComplete="authorizedRepresentativePANFile_UploadedComplete" />
                <input type="text" id="authorizedRepresentativeAadhaar" runat="server" />
                <ajaxToolkit:AsyncFileUpload ID="authorizedRepresentativeAadhaarFile" runat="server" OnUploadedComplete="authorizedRepresentativeAadhaarFile_UploadedComplete" />
                <button type="button" id="btnSaveContinue" runat="server">btnSaveContinue</button>
                <button type="button" id="btnSkipStep" runat="server">btnSkipStep</button>
                <div id="divAlertMsg" runat="server"></div>
                <div id="divAlertInfoMsg" runat="server"></div>
                <span id="spanAadhaarUploadNotes" runat="server"></span>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanPAN" runat="server"></span>
                <span id="spanAadhaar" runat="server"></span>
                <span id="spanBrokerName" runat="server"></span>
                <div id="divPreviousSteps" runat="server"></div>
                <a id="hlinkDigiLocker" runat="server"></a>
                <a id="hlinkAddress" runat="server"></a>
                <a id="hlinkCapturePhoto" runat="server"></a>
                <a id="hlinkIncomeProfile" runat="server"></a>
                <a id="hlinkTradingPreference" runat="server"></a>
                <a id="hlinkBankDetails" runat="server"></a>
                <a id="hlinkNomination" runat="server"></a>
                <a id="hlinkDematAccount" runat="server"></a>
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
</body>
</html>
