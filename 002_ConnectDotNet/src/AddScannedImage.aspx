<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddScannedImage.aspx.cs" Inherits="Connect_DotNet.AddScannedImage" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="act" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>AddScannedImage</title></head>
<body>
    <form id="frmScannedImage" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <dx:ASPxComboBox ID="cboFileType" runat="server" /> <dx:ASPxComboBox ID="cboCategory" runat="server" />
        <gn:ASPxTextBox ID="txtImageType" runat="server" /> <gn:ASPxTextBox ID="txtDescr" runat="server" />
        <dx:ASPxMemo ID="txtNotes" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel5" runat="server">
            <ContentTemplate>
                <asp:FileUpload ID="uldImage" runat="server" />
                <asp:HiddenField ID="hdnScnImgFolder" runat="server" />
                <dx:ASPxLabel ID="lblUploadStatus" runat="server" />
                <dx:ASPxButton ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
            </ContentTemplate>
            <Triggers><asp:PostBackTrigger ControlID="btnUpload" /></Triggers>
        </asp:UpdatePanel>
    </form>
</body>
</html>
