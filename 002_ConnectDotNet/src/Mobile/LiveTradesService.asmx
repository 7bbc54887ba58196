<%@ WebService Language="C#" CodeBehind="LiveTradesService.asmx.cs" Class="Connect_DotNet.Mobile.LiveTradesService" %>
