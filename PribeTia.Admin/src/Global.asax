<%@ Application Language="C#" Inherits="PribeTia.Admin.Global" %>
