<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Users.aspx.cs" Inherits="PribeTia.Admin.Users" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form runat="server">
        <asp:Panel ID="pnlAllUsers" runat="server">
            <asp:DataGrid ID="uxLayoutUsers" runat="server" DataKeyField="Id" OnItemCommand="uxLayoutUsers_ItemCommand" OnItemDataBound="uxLayoutUsers_ItemDataBound">
                <Columns>
                    <asp:ButtonColumn CommandName="Edit" Text="Edit" />
                </Columns>
            </asp:DataGrid>
            <button id="test" runat="server" onserverclick="uxCommandAddUser_Click">Add User</button>
        </asp:Panel>
        <asp:Panel ID="pnlEditUser" runat="server" Visible="false">
            Id <span id="spnUId" runat="server"></span>
            User name <span id="spnUN" runat="server"></span>
            Password <span id="spnUP" runat="server"></span>
            Role <span id="spnRoleID" runat="server"></span>
            <asp:GridView ID="uxLayoutUserLocations" runat="server" AutoGenerateColumns="false" DataKeyNames="MyId,ClientIdentity,UserEnabled,UserLocationId"
                OnRowEditing="uxLayoutUserLocations_RowEditing" OnRowUpdating="uxLayoutUserLocations_RowUpdating">
                <Columns>
                    <asp:BoundField DataField="LocationName" HeaderText="Location" />
                    <asp:TemplateField HeaderText="Enabled">
                        <ItemTemplate><asp:CheckBox ID="uxUserEnabled" runat="server" Checked='<%# Eval("UserEnabled") %>' /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:Button ID="uxCommandSaveLocationChanges" runat="server" Text="Save" OnClick="uxCommandSaveLocationChanges_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlNewUser" runat="server" Visible="false">
            User name <asp:TextBox ID="uxFieldUserName" runat="server" />
            Password <asp:TextBox ID="uxFieldUserPassword" runat="server" />
            Role <asp:DropDownList ID="uxFieldNewRoleIdDropDown" runat="server" />
            <asp:Button ID="uxCommandSaveNewUser" runat="server" Text="Save" OnClick="uxCommandSaveNewUser_Click" />
        </asp:Panel>
    </form>
</asp:Content>
