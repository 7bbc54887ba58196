<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InventoryStockHoldings.aspx.cs" Inherits="Connect_DotNet.InventoryStockHoldings" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<%@ Register Assembly="ssCommon" Namespace="garvaNor.Controls.BrowserControls" TagPrefix="gn" %>

<!DOCTYPE html>
<html>
<head runat="server"><title>InventoryStockHoldings</title></head>
<body>
    <form id="frmHoldings" runat="server">
        <asp:HiddenField ID="hdnProductCd" runat="server" />
        <dx:ASPxComboBox ID="cboInventoryHeads" runat="server" />
        <gn:ASPxButton ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
        <dx:ASPxGridView ID="grdHoldings" runat="server" KeyFieldName="ProductCd" OnDetailRowExpandedChanged="grdHoldings_DetailRowExpandedChanged">
            <ClientSideEvents DetailRowExpanding="function(s, e) { document.getElementById('hdnProductCd').value = s.GetRowKey(e.visibleIndex); }" />
            <Columns>
                <dx:GridViewDataTextColumn FieldName="Product" Caption="Product" />
                <dx:GridViewDataTextColumn FieldName="HO Holdings" Caption="HO Holdings" />
                <dx:GridViewDataTextColumn FieldName="Branch Holdings" Caption="Branch Holdings" />
                <dx:GridViewDataTextColumn FieldName="Staff Holdings" Caption="Staff Holdings" />
                <dx:GridViewDataTextColumn FieldName="AP Holdings" Caption="AP Holdings" />
                <dx:GridViewDataTextColumn FieldName="Net Holdings" Caption="Net Holdings" />
            </Columns>
            <Templates>
                <DetailRow>
                    <dx:ASPxPageControl ID="pageControl" runat="server" OnTabClick="pageControl_TabClick">
                        <dx:TabPage runat="server" Text="Branch Holdings"><dx:ASPxGridView ID="grdBranchHoldings" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="Staff Holdings"><dx:ASPxGridView ID="grdStaffHoldings" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                        <dx:TabPage runat="server" Text="AP Holdings"><dx:ASPxGridView ID="grdApHoldings" runat="server" OnPageIndexChanged="grdChild_PageIndexChanged" /></dx:TabPage>
                    </dx:ASPxPageControl>
                </DetailRow>
            </Templates>
        </dx:ASPxGridView>
    </form>
</body>
</html>
