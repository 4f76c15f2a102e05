<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="PribeTia.Admin.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>PribeTia Admin</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
