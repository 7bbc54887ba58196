<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UpdatePGLimit.aspx.cs" Inherits="Connect_DotNet.Odin.UpdatePGLimit" %>
