<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReKYCstatus.aspx.cs" Inherits="Connect_DotNet.ReKYC.ReKYCstatus" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web" TagPrefix="dx" %>
<!DOCTYPE html>
<html><head runat="server"><title>ReKYCstatus</title></head><body>
<form id="form1" runat="server">
<select id="selectReKYCType" runat="server" onchange="this.form.submit()"><option value="Account Modification">Account Modification</option><option value="Account Closure">Account Closure</option></select>
<dx:ASPxGridView ID="grdReKYCStatus" runat="server" OnHtmlRowCreated="grdReKYCStatus_HtmlRowCreated">
    <Columns>
        <dx:GridViewDataTextColumn FieldName="REQID" Caption="Request" />
        <dx:GridViewDataTextColumn FieldName="date" Caption="Date" />
        <dx:GridViewDataTextColumn FieldName="Service" Caption="Service" />
        <dx:GridViewDataTextColumn FieldName="ServiceType" Caption="Type" />
        <dx:GridViewDataTextColumn FieldName="currentdate" Caption="Updated on" />
        <dx:GridViewDataTextColumn FieldName="status" Caption="Status">
            <DataItemTemplate>
                <%# Eval("status") %>
                <div id="divBtnModalInfo" runat="server" style="display:none">
                    <button type="button" onclick="var d=this.nextElementSibling;d.style.display=d.style.display=='block'?'none':'block';">Reason</button>
                    <div style="display:none"><strong id="titleModalInfo" runat="server"><%# Eval("Service") %></strong>: <span id="bodyModalInfo" runat="server"><%# Eval("rejectReason") %></span></div>
                </div>
            </DataItemTemplate>
        </dx:GridViewDataTextColumn>
    </Columns>
</dx:ASPxGridView>
</form></body></html>
