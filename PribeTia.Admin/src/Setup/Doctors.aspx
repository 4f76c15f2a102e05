<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Doctors.aspx.cs" Inherits="PribeTia.Admin.Setup.Doctors" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        <asp:GridView ID="uxLayoutDoctors" runat="server" AutoGenerateColumns="false" DataKeyNames="MyIdentity,SellazaIdentity"
            OnRowDataBound="uxLayoutDoctors_RowDataBound" OnRowEditing="uxLayoutDoctors_RowEditing" OnRowUpdating="uxLayoutDoctors_RowUpdating">
            <Columns>
                <asp:TemplateField HeaderText="Practice doctor">
                    <ItemTemplate><asp:Label ID="uxLabelMyDoctorName" runat="server" Text='<%# Eval("MyDoctorName") %>' /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:Label ID="uxLabelMyDoctorName" runat="server" Text='<%# Eval("MyDoctorName") %>' />
                        <asp:DropDownList ID="uxFieldMyDoctor" runat="server" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Lab doctor">
                    <ItemTemplate><asp:Label ID="uxLabelSellazaDoctorName" runat="server" Text='<%# Eval("SellazaDoctorName") %>' /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:Label ID="uxLabelSellazaDoctorName" runat="server" Text='<%# Eval("SellazaDoctorName") %>' />
                        <asp:DropDownList ID="uxFieldSellazaDoctor" runat="server" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Button runat="server" CommandName="Edit" Text="Edit" /></ItemTemplate>
                    <EditItemTemplate><asp:Button runat="server" CommandName="Update" Text="Save" /></EditItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</asp:Content>
