<%@ Application Language="C#" Inherits="Connect_DotNet.Global" %>
