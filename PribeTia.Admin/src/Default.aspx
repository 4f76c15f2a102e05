<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="PribeTia.Admin.Default" %>
<%@ Register Src="~/UserControls/Nav.ascx" TagPrefix="uc" TagName="Nav" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PribeTia Admin</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Nav ID="Nav1" runat="server" />
    </form>
</body>
</html>
