<%@ Application Language="C#" Inherits="PellaRio.Global" %>
