<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Nav.ascx.cs" Inherits="PribeTia.Admin.UserControls.Nav" %>
<ul>
    <li id="adminOnly" runat="server" visible="false">
        <asp:HyperLink ID="uxCommandSetup" runat="server" NavigateUrl="~/Setup/Default.aspx" Text="Setup" />
        <asp:HyperLink ID="uxCommandLocations" runat="server" Text="Locations" />
        <asp:HyperLink ID="uxCommandProducts" runat="server" Text="Products" />
        <asp:HyperLink ID="uxCommandDoctors" runat="server" NavigateUrl="~/Setup/Doctors.aspx" Text="Doctors" />
    </li>
    <li><asp:HyperLink ID="uxCommandOrderHistory" runat="server" NavigateUrl="~/Orders/History.aspx" Text="Order History" /></li>
    <li><asp:Literal ID="uxCommandUserName" runat="server" /> (<asp:Label ID="uxLabelLocations" runat="server" />)</li>
</ul>
<asp:Literal ID="Feedback" runat="server" />
