<%@ Application Inherits="SellaTix.Global" Language="C#" %>
