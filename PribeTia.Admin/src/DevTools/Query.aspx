<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" ValidateRequest="false" CodeBehind="Query.aspx.cs" Inherits="PribeTia.Admin.DevTools.Query" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        <asp:TextBox ID="uxFieldQuery" runat="server" TextMode="MultiLine" Rows="8" Columns="80" />
        Password <asp:TextBox ID="uxFieldQueryPassword" runat="server" TextMode="Password" />
        <asp:Button ID="uxCommandQuery" runat="server" Text="Run" OnClick="uxCommandQuery_Click" />
        <asp:Button ID="uxCommandGetRowCount" runat="server" Text="Row count" OnClick="uxCommandGetRowCount_Click" />
        <asp:GridView ID="uxLayoutData" runat="server" />
    </form>
</asp:Content>
