<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="Connect_DotNet.TorriRelAPI.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>TorriRel API test</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            API base URL: <asp:TextBox ID="txtURL" runat="server" Width="500px" />
        </div>
        <div>
            API: <asp:DropDownList ID="ddlAPIList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAPIList_SelectedIndexChanged">
                <asp:ListItem Value="ClientPANCheck">ClientPANCheck</asp:ListItem>
                <asp:ListItem Value="ClientUCCCheck">ClientUCCCheck</asp:ListItem>
                <asp:ListItem Value="NewClientRegistration">NewClientRegistration</asp:ListItem>
                <asp:ListItem Value="NewCDSLClientRegistration">NewCDSLClientRegistration</asp:ListItem>
                <asp:ListItem Value="NewNSDLClientRegistration">NewNSDLClientRegistration</asp:ListItem>
                <asp:ListItem Value="InsertClientImage">InsertClientImage</asp:ListItem>
                <asp:ListItem Value="AddOnlineReceipt">AddOnlineReceipt</asp:ListItem>
                <asp:ListItem Value="ClientCredentialCheck">ClientCredentialCheck</asp:ListItem>
                <asp:ListItem Value="ClientUpdatePwd">ClientUpdatePwd</asp:ListItem>
                <asp:ListItem Value="GetDpHoldingData">GetDpHoldingData</asp:ListItem>
                <asp:ListItem Value="clientPortfolioCM">clientPortfolioCM</asp:ListItem>
                <asp:ListItem Value="clientFOpl">clientFOpl</asp:ListItem>
                <asp:ListItem Value="GetClientDetails">GetClientDetails</asp:ListItem>
                <asp:ListItem Value="GetClientBankDetails">GetClientBankDetails</asp:ListItem>
                <asp:ListItem Value="GetClientDPDetails">GetClientDPDetails</asp:ListItem>
                <asp:ListItem Value="GetClientLedgerBalances">GetClientLedgerBalances</asp:ListItem>
                <asp:ListItem Value="GetClientSegmentStatus">GetClientSegmentStatus</asp:ListItem>
                <asp:ListItem Value="clientLedgerData">clientLedgerData</asp:ListItem>
                <asp:ListItem Value="GetNsdlDpTxn">GetNsdlDpTxn</asp:ListItem>
                <asp:ListItem Value="GetCdslDpTxn">GetCdslDpTxn</asp:ListItem>
                <asp:ListItem Value="BrokerageAnalysis">BrokerageAnalysis</asp:ListItem>
                <asp:ListItem Value="AddPaymentRequest">AddPaymentRequest</asp:ListItem>
                <asp:ListItem Value="getStateCodeList">getStateCodeList</asp:ListItem>
                <asp:ListItem Value="getKRAPhotoIdProofList">getKRAPhotoIdProofList</asp:ListItem>
                <asp:ListItem Value="getKRAAddressProofList">getKRAAddressProofList</asp:ListItem>
                <asp:ListItem Value="getKRAStateCodeList">getKRAStateCodeList</asp:ListItem>
                <asp:ListItem Value="getKRAStateCityList">getKRAStateCityList</asp:ListItem>
                <asp:ListItem Value="getKRACountryCodeList">getKRACountryCodeList</asp:ListItem>
                <asp:ListItem Value="getBranchesList">getBranchesList</asp:ListItem>
                <asp:ListItem Value="getUCCSUBCDbyMobile">getUCCSUBCDbyMobile</asp:ListItem>
                <asp:ListItem Value="AddBankAccount">AddBankAccount</asp:ListItem>
                <asp:ListItem Value="SetPrimaryBank">SetPrimaryBank</asp:ListItem>
                <asp:ListItem Value="SetPrimaryDP">SetPrimaryDP</asp:ListItem>
                <asp:ListItem Value="GetFirstLastTradedDateSegmentWise">GetFirstLastTradedDateSegmentWise</asp:ListItem>
                <asp:ListItem Value="getUCCSUBCDbyEmail">getUCCSUBCDbyEmail</asp:ListItem>
                <asp:ListItem Value="updateMobile">updateMobile</asp:ListItem>
                <asp:ListItem Value="updateEmail">updateEmail</asp:ListItem>
                <asp:ListItem Value="otherAPI">otherAPI</asp:ListItem>
            </asp:DropDownList>
            <asp:TextBox ID="txtOtherAPI" runat="server" AutoPostBack="true" OnTextChanged="txtOtherAPI_TextChanged" />
        </div>
        <div>
            URL: <asp:Label ID="lblFullURL" runat="server" />
        </div>
        <div>
            <asp:TextBox ID="txtJson" runat="server" TextMode="MultiLine" Rows="20" Columns="100" />
        </div>
        <asp:Button ID="btnPost" runat="server" Text="Post" OnClick="btnPost_Click" />
        <div id="divResult" runat="server">
            <asp:LinkButton ID="LinkBeautify" runat="server" Text="Beautify" OnClick="LinkBeautify_Click" />
            <p id="pResult" runat="server"></p>
        </div>
        <div>
            <h4 id="DemoDesignModalHeading" runat="server"></h4>
            <div id="DemoDesignModalbody" runat="server"></div>
        </div>
    </form>
</body>
</html>
