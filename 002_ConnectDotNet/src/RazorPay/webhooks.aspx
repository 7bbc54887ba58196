<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="webhooks.aspx.cs" Inherits="Connect_DotNet.RazorPay.webhooks" %>
