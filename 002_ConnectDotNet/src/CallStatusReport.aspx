<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CallStatusReport.aspx.cs" Inherits="Connect_DotNet.CallStatusReport" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>CallStatusReport</title></head>
<body>
    <form id="frmCallStatus" runat="server">
        <asp:HiddenField ID="hdnSourceId" runat="server" />
        <dx:ASPxDateEdit ID="dtFrom" runat="server" />
        <dx:ASPxDateEdit ID="dtTo" runat="server" />
        <gn:ASPxCheckBox ID="chkSuccess" runat="server" Text="Success" />
        <gn:ASPxButton ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <dx:ASPxGridView ID="grdParent" runat="server" KeyFieldName="SourceId" OnDetailRowExpandedChanged="grdParent_DetailRowExpandedChanged">
            <ClientSideEvents DetailRowExpanding="function(s, e) { document.getElementById('hdnSourceId').value = s.GetRowKey(e.visibleIndex); }" />
            <Templates>
                <DetailRow>
                    <dx:ASPxPageControl ID="pageControl" runat="server" OnTabClick="pageControl_TabClick">
                        <dx:TabPage runat="server" Text="All"><dx:ASPxGridView ID="grdChildAll" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="Client"><dx:ASPxGridView ID="grdChildClient" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="AP"><dx:ASPxGridView ID="grdChildAp" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="Inactive Client"><dx:ASPxGridView ID="grdChildInactive" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="Marketing Lead"><dx:ASPxGridView ID="grdChildLead" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                    </dx:ASPxPageControl>
                </DetailRow>
            </Templates>
        </dx:ASPxGridView>
    </form>
</body>
</html>
