<%@ ServiceHost Service="crslotus.SapService" %>
