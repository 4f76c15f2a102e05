<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="History.aspx.cs" Inherits="PribeTia.Admin.Orders.History" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        <asp:CheckBoxList ID="uxFieldVisibilityOptions" runat="server" DataTextField="Key" DataValueField="Value" AutoPostBack="true"
            OnSelectedIndexChanged="uxFieldVisibilityOptions_SelectedIndexChanged" />
        <asp:Button ID="uxCommandRefresh" runat="server" Text="Refresh" OnClick="uxCommandRefresh_Click" />
        <asp:DataGrid ID="uxLayoutOrderHistory" runat="server" AutoGenerateColumns="false" DataKeyField="Id"
            OnItemDataBound="uxLayoutOrderHistory_ItemDataBound" OnItemCommand="uxLayoutOrderHistory_ItemCommand">
            <Columns>
                <asp:BoundColumn DataField="LENSUNIQUE" HeaderText="Order" />
                <asp:BoundColumn DataField="Username" HeaderText="Patient" />
                <asp:BoundColumn DataField="NAME" HeaderText="Location" />
                <asp:BoundColumn DataField="LABSENT" HeaderText="Sent to lab" />
                <asp:BoundColumn DataField="DateCreated" HeaderText="Created" />
                <asp:BoundColumn DataField="ProcessingStateName" HeaderText="State" />
                <asp:BoundColumn DataField="LABORDER" HeaderText="Lab order" />
                <asp:BoundColumn DataField="EngineMessage" HeaderText="Message" />
                <asp:TemplateColumn>
                    <ItemTemplate><asp:Button runat="server" Text="Resend" CommandName="Resend" /></ItemTemplate>
                </asp:TemplateColumn>
            </Columns>
        </asp:DataGrid>
    </form>
</asp:Content>
