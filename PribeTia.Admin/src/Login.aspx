<%@ Page Language="C#" MasterPageFile="~/Masters/Login.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="PribeTia.Admin.Login" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        User name <asp:TextBox ID="uxFieldUsername" runat="server" />
        Password <asp:TextBox ID="uxFieldPassword" runat="server" TextMode="Password" />
        <asp:Button ID="uxCommandLogin" runat="server" Text="Log In" OnClick="Login_Click" />
    </form>
</asp:Content>
