<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Mapping.aspx.cs" Inherits="PribeTia.Admin.Setup.Mapping" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        Module <asp:DropDownList ID="uxFieldModule" runat="server" AutoPostBack="true" OnSelectedIndexChanged="uxFieldModule_OnSelectedIndexChanged" />
        Table <asp:Label ID="uxLabelModuleADSTableName" runat="server" />
        Key <asp:Label ID="uxLabelModuleADSTablePrimaryKey" runat="server" />
        <asp:GridView ID="uxLayoutGridvewMappingPairs" runat="server" AutoGenerateColumns="false" OnRowEditing="OnRowEditing">
            <Columns>
                <asp:BoundField DataField="Key" HeaderText="Property" ReadOnly="true" />
                <asp:TemplateField HeaderText="Column">
                    <ItemTemplate><%# Eval("Value") %></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="uxFieldMappedValue" runat="server" Text='<%# Eval("Value") %>' OnTextChanged="uxFieldMappedValue_OnTextChanged" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Button runat="server" CommandName="Edit" Text="Edit" /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:Button runat="server" Text="Update" OnClick="OnUpdate" />
                        <asp:Button runat="server" Text="Cancel" OnClick="OnCancel" />
                    </EditItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</asp:Content>
