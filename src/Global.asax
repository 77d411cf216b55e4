<%@ Application Inherits="crslotus.Global" %>
