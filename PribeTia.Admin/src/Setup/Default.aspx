<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="PribeTia.Admin.Setup.Default" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        <asp:Button ID="uxCommandCreateTables" runat="server" Text="Create tables" OnClick="uxCommandCreateTables_Click" />
        <asp:Panel ID="uxLayoutServiceEnabled" runat="server">
            Order processing is <asp:Label ID="uxLabelServiceEnabled" runat="server" />.
            <asp:Button ID="uxCommandToggleServiceEnabled" runat="server" OnClick="uxCommandToggleServiceEnabled_Click" />
            <asp:Button ID="uxCommandPauseService" runat="server" OnClick="uxCommandPauseService_Click" />
            <p><asp:Literal ID="uxLabelServiceStateDetail" runat="server" /></p>
        </asp:Panel>
        <table>
            <tr><td>Admin port</td><td><asp:TextBox ID="uxFieldAdminPortNumber" runat="server" /></td></tr>
            <tr><td>Allow non-local admin requests</td><td>
                <asp:RadioButtonList ID="uxFieldAllowNonLocalAdminRequests" runat="server"><asp:ListItem Value="True">Yes</asp:ListItem><asp:ListItem Value="False">No</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><td>Admin authentication</td><td>
                <asp:RadioButtonList ID="uxFieldAdminAuthentication" runat="server"><asp:ListItem Value="True">Yes</asp:ListItem><asp:ListItem Value="False">No</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><td>Lab API base address</td><td><asp:TextBox ID="uxFieldApiEndpointBaseAddress" runat="server" /></td></tr>
            <tr><td>Lab API key</td><td><asp:TextBox ID="uxFieldApiKey" runat="server" /></td></tr>
            <tr><td>Lab API sub-instance</td><td><asp:TextBox ID="uxFieldApiSubInstance" runat="server" /></td></tr>
            <tr><td>Lab API version</td><td><asp:TextBox ID="uxFieldApiVersion" runat="server" /></td></tr>
            <tr><td>DSN name</td><td><asp:TextBox ID="uxFieldDsnName" runat="server" /></td></tr>
            <tr><td>Log exceptions</td><td>
                <asp:RadioButtonList ID="uxFieldLogExceptions" runat="server"><asp:ListItem Value="True">Yes</asp:ListItem><asp:ListItem Value="False">No</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><td>Use the database REST API</td><td>
                <asp:RadioButtonList ID="uxFieldUseAds" runat="server"><asp:ListItem Value="True">Yes</asp:ListItem><asp:ListItem Value="False">No</asp:ListItem></asp:RadioButtonList></td></tr>
            <tr><td>REST API base URL</td><td><asp:TextBox ID="uxFieldAdsBaseURL" runat="server" /></td></tr>
            <tr><td>REST API user name</td><td><asp:TextBox ID="uxFieldAdsDbUserName" runat="server" /></td></tr>
            <tr><td>REST API password</td><td><asp:TextBox ID="uxFieldAdsDbPassword" runat="server" /></td></tr>
        </table>
        <asp:Button ID="uxCommandUpdateConfiguration" runat="server" Text="Save" OnClick="uxCommandUpdateConfiguration_Click" />
    </form>
</asp:Content>
