<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="pledgeSetup.aspx.cs" Inherits="Connect_DotNet.NSDL_MPI.pledgeSetup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>pledgeSetup</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="lblmsg" runat="server" Visible="false" />
        <div id="divMain" runat="server">
            <h3 id="hNameUCC" runat="server"></h3>
            <div id="divSeting" runat="server">
                Pledgor <asp:DropDownList ID="cboPledgor" runat="server" />
                Exchange <asp:DropDownList ID="cboExchange" runat="server">
                    <asp:ListItem Text="NSE" Value="1" /><asp:ListItem Text="BSE" Value="2" />
                </asp:DropDownList>
                Segment <asp:DropDownList ID="cboSegment" runat="server">
                    <asp:ListItem Text="CM" Value="1" /><asp:ListItem Text="FO" Value="2" />
                </asp:DropDownList>
                Pledgee <asp:DropDownList ID="cboPledgee" runat="server" />
            </div>
            <div id="divSecurities" runat="server">
                <asp:PlaceHolder ID="phSecurities" runat="server" />
            </div>
            <input type="hidden" id="hdnBtnRequestClicked" runat="server" />
            <asp:Button ID="btnPledgeRequest" runat="server" Text="Submit" OnClick="btnPledgeRequest_Click"
                OnClientClick="document.getElementById('hdnBtnRequestClicked').value = document.querySelector('[id^=chk_]') ? 'Confirm' : 'SecDtls';" />
        </div>
        <script>
            function handleCheckboxChange(isin, qty) {
                var txt = document.getElementById('txtQty_' + isin);
                if (txt) txt.value = document.getElementById('chk_' + isin).checked ? qty : '';
            }
        </script>
    </form>
</body>
</html>
