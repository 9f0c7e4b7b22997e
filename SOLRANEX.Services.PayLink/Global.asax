<%@ Application Inherits="SOLRANEX.Services.PayLink.Global" Language="C#" %>
