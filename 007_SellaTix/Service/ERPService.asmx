<%@ WebService Language="C#" Class="SellaTix.Service.ERPService" %>
