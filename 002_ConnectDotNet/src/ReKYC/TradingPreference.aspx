<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TradingPreference.aspx.cs" Inherits="Connect_DotNet.ReKYC.TradingPreference" %>
<!DOCTYPE html>
<html><head runat="server"><title>TradingPreference</title><script src="../Scripts/views.js"></script></head><body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Button ID="btnContinueClick" runat="server" Text="btnContinueClick" OnClick="btnContinueClick_Click" />
<input type="hidden" id="hdnBtnContinueClicked" runat="server" />
<div id="divCheckEquity" runat="server"></div>
<input type="checkbox" id="checkEquity" runat="server" value="Equity" />
<span id="spanEquityStatus" runat="server"></span>
<span id="spanEquityExchange" runat="server"></span>
<div id="divCheckDerivative" runat="server"></div>
<input type="checkbox" id="checkDerivative" runat="server" value="Derivative" />
<span id="spanDerivativeStatus" runat="server"></span>
<span id="spanDerivativeExchange" runat="server"></span>
<div id="divCheckCurrency" runat="server"></div>
<input type="checkbox" id="checkCurrency" runat="server" value="Currency" />
<span id="spanCurrencyStatus" runat="server"></span>
<span id="spanCurrencyExchange" runat="server"></span>
<div id="divCheckCommodity" runat="server"></div>
<input type="checkbox" id="checkCommodity" runat="server" value="Commodity" />
<span id="spanCommodityStatus" runat="server"></span>
<span id="spanCommodityExchange" runat="server"></span>
<div id="divCheckMF" runat="server"></div>
<input type="checkbox" id="checkMF" runat="server" value="MF" />
<span id="spanMFStatus" runat="server"></span>
<span id="spanMFExchange" runat="server"></span>
<div id="divCheckSLB" runat="server"></div>
<input type="checkbox" id="checkSLB" runat="server" value="SLB" />
<span id="spanSLBStatus" runat="server"></span>
<span id="spanSLBExchange" runat="server"></span>
<button type="button" id="btnContinue" runat="server">btnContinue</button>
<div id="divAlertMsg" runat="server"></div>
<div id="divPreviousSteps" runat="server"></div>
<a id="hlinkChooseParameters" runat="server">hlinkChooseParameters</a>
<a id="hlinkContact" runat="server">hlinkContact</a>
<a id="hlinkDigiLocker" runat="server">hlinkDigiLocker</a>
<a id="hlinkManuallyProcessing" runat="server">hlinkManuallyProcessing</a>
<span id="spanManuallyProcessing" runat="server"></span>
<a id="hlinkCapturePhoto" runat="server">hlinkCapturePhoto</a>
<a id="hlinkIncomeProfile" runat="server">hlinkIncomeProfile</a>
<a id="hlinkBankDetails" runat="server">hlinkBankDetails</a>
<a id="hlinkNomination" runat="server">hlinkNomination</a>
<a id="hlinkDematAccount" runat="server">hlinkDematAccount</a>
<a id="hlinkAuthorizedRepresentative" runat="server">hlinkAuthorizedRepresentative</a>
<a id="hlinkUploadDocuments" runat="server">hlinkUploadDocuments</a>
</form>
<script>
onClick('btnContinue', function () { postFlag('hdnBtnContinueClicked', '', 'btnContinueClick'); });
</script>
</body></html>
