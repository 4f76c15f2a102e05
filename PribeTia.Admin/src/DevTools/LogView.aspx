<%@ Page Language="C#" MasterPageFile="~/Masters/SiteMaster.Master" AutoEventWireup="true" CodeBehind="LogView.aspx.cs" Inherits="PribeTia.Admin.DevTools.LogView" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
    <form id="form1" runat="server">
        Read at <asp:Label ID="uxLabelLogFileTime" runat="server" />
        <asp:Button ID="uxButtonOpen" runat="server" Text="Open" OnClick="uxButtonOpen_OnClick" />
        <asp:Button ID="uxButtonDownload" runat="server" Text="Download" OnClick="uxButtonDownload_OnClick" />
        <asp:Button ID="uxButtonRefresh" runat="server" Text="Refresh" OnClick="uxButtonRefresh_OnClick" />
        <div id="uxLabelOverflowView" runat="server" visible="false"></div>
        <%-- Page_Load binds the grid on every request, so it keeps no view state. --%>
        <asp:GridView ID="uxLayoutLogGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" EnableViewState="false"
            OnRowEditing="OnViewClick" OnSorting="uxLayoutLogGrid_OnSorting">
            <Columns>
                <asp:BoundField DataField="LineTime" HeaderText="Time" SortExpression="LineTime" />
                <asp:BoundField DataField="Thread" HeaderText="Thread" SortExpression="Thread" />
                <asp:BoundField DataField="Mode" HeaderText="Level" SortExpression="Mode" />
                <asp:BoundField DataField="LineContents" HeaderText="Message" SortExpression="LineContents" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:Button runat="server" CommandName="Edit" Text="View" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="LineContentsOverflow" />
            </Columns>
        </asp:GridView>
    </form>
</asp:Content>
