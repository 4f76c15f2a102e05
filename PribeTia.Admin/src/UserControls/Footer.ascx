<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Footer.ascx.cs" Inherits="PribeTia.Admin.UserControls.Footer" %>
<p>PribeTia</p>
