<%@ WebHandler Language="C#" CodeBehind="webhooks.ashx.cs" Class="Connect_DotNet.RazorPay.webhooks" %>
