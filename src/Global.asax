<%@ Application Codebehind="Global.asax.cs" Inherits="Backend.WebApiApplication" Language="C#" %>
