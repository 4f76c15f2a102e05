<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="NewNav.ascx.cs" Inherits="PribeTia.Admin.UserControls.NewNav" %>
<ul>
    <li><a href="/Default.aspx">Home</a></li>
    <li><a href="/Orders/History.aspx">Order History</a></li>
    <li id="navSetup" runat="server" visible="false">Setup:
        <a href="/Setup/Default.aspx">Engine</a>
        <a href="/Setup/Doctors.aspx">Doctors</a>
        <a href="/Setup/Mapping.aspx">Mapping</a>
        <a href="/Users.aspx">Users</a>
        <a href="/DevTools/LogView.aspx">Log</a>
        <a href="/DevTools/Query.aspx">Query</a>
    </li>
    <li id="Li1" runat="server"><a href="/Login.aspx" title="Log Out"><asp:Literal ID="navCurrentUser" runat="server" /></a></li>
</ul>
