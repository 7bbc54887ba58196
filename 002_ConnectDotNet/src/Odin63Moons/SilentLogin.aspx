<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SilentLogin.aspx.cs" Inherits="Connect_DotNet.Odin63Moons.SilentLogin" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SilentLogin</title></head>
<body>
    <form id="form1" runat="server">
        <div id="divLoading" runat="server">Please wait...</div>
        <div id="divError" runat="server" style="display:none"><div id="divErrorMsg" runat="server"></div></div>
        <input type="hidden" id="hdnBtnRedirectToLoginClick" runat="server" />
        <asp:Button ID="btnRedirectToLogin" runat="server" Text="Login" OnClick="btnRedirectToLogin_Click" />
        <script>
            if (document.getElementById('hdnBtnRedirectToLoginClick').value != '1')
                document.getElementById('btnRedirectToLogin').click();
        </script>
    </form>
</body>
</html>
