<%@ Application Inherits="Main.WebApiApplication" Language="C#" %>
