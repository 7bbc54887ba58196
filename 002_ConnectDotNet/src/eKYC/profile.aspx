<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="profile.aspx.cs" Inherits="Connect_DotNet.eKYC.profile" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Profile</title>
    <script src="../Scripts/views.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server"></asp:ScriptManager>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <div id="hFullName" runat="server"></div>
                <span id="spanDOB" runat="server"></span>
                <span id="spanMobile" runat="server"></span>
                <span id="spanEmail" runat="server"></span>
                <asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
                <input type="hidden" id="hdnBtnContinueClicked" runat="server" />
                <asp:RadioButtonList ID="rdblMaritalStatus" runat="server"><asp:ListItem Value="S">Single</asp:ListItem><asp:ListItem Value="M">Married</asp:ListItem><asp:ListItem Value="W">Widowed</asp:ListItem><asp:ListItem Value="D">Divorced</asp:ListItem><asp:ListItem Value="SE">Separated</asp:ListItem></asp:RadioButtonList>
                <input type="text" id="txtFatherFirstName" runat="server" />
                <input type="text" id="txtFatherMiddleName" runat="server" />
                <input type="text" id="txtFatherLastName" runat="server" />
                <input type="text" id="txtMotherFirstName" runat="server" />
                <input type="text" id="txtMotherMiddleName" runat="server" />
                <input type="text" id="txtMotherLastName" runat="server" />
                <asp:DropDownList ID="cmbIntroducerType" runat="server"></asp:DropDownList>
                <div id="divIntroducerCode" runat="server"></div>
                <input type="text" id="txtIntroducerCode" runat="server" />
                <input type="text" id="txtAnnualIncome" runat="server" />
                <select id="selectOccupation" runat="server"><option value="Private Sector">Private Sector</option><option value="Public Sector">Public Sector</option><option value="Government Service">Government Service</option><option value="Business">Business</option><option value="Professional">Professional</option><option value="Agriculturist">Agriculturist</option><option value="Retired">Retired</option><option value="Housewife">Housewife</option><option value="Student">Student</option><option value="Others">Others</option></select>
                <input type="text" id="txtTradingExperience" runat="server" />
                <input type="checkbox" id="checkPoliticallyExposed" runat="server" />
                <select id="selectFATCAStatus" runat="server"><option value="No">No</option><option value="Yes">Yes</option></select>
                <div id="divFATCA" runat="server"></div>
                <select id="selectTaxResidentOtherThanIndia" runat="server"><option value="No">No</option><option value="Yes">Yes</option></select>
                <div id="divTaxResidentOtherThanIndia" runat="server"></div>
                <input type="text" id="txtTaxResidentCountry" runat="server" />
                <input type="text" id="txtTaxResidentTINNumber" runat="server" />
                <input type="text" id="txtPlaceOfBirth" runat="server" />
                <input type="text" id="txtCountryOfBirth" runat="server" />
                <input type="checkbox" id="checkTaxResidentOtherThanIndia" runat="server" />
                <select id="selectAccountStatementRequirement" runat="server"><option value="Monthly">Monthly</option><option value="Quarterly">Quarterly</option></select>
                <select id="selectReceiveAnnualReport" runat="server"><option value="Electronic">Electronic</option><option value="Physical">Physical</option><option value="Both">Both</option></select>
                <div id="divActionTakenBySEBIExplain" runat="server"></div>
                <textarea id="txtActionTakenBySEBIExplain" runat="server"></textarea>
                <select id="selectActionTakenBySEBI" runat="server"><option value="No">No</option><option value="Yes">Yes</option></select>
                <span id="spanBroker" runat="server"></span>
                <div id="divRelativeHavingAccount" runat="server"></div>
                <input type="text" id="txtRelativeAccountName" runat="server" />
                <input type="text" id="txtRelativeRelationship" runat="server" />
                <input type="text" id="txtRelativeUCC" runat="server" />
                <select id="selectRelativeHavingAccount" runat="server"><option value="No">No</option><option value="Yes">Yes</option></select>
                <div id="divInvestFromBorrowedFunds" runat="server"></div>
                <input type="text" id="txtInvestFromBorrowedFundsSources" runat="server" />
                <input type="text" id="txtInvestFromBorrowedFundsAmount" runat="server" />
                <select id="selectInvestFundsFrom" runat="server"><option value="Own Funds">Own Funds</option><option value="Borrowed Funds">Borrowed Funds</option></select>
                <select id="selectSettlementsRunningAccounts" runat="server"><option value="Monthly">Monthly</option><option value="Quarterly">Quarterly</option></select>
                <button type="button" id="btnContinue" runat="server">btnContinue</button>
                <div id="divAlertMsg" runat="server"></div>
                <img id="ImgAadhaar" runat="server" alt="" />
                <img id="ImgLivePhotoCaptured" runat="server" alt="" />
            </ContentTemplate>
        </asp:UpdatePanel>

    </form>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body>
</html>
