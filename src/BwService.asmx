<%@ ServiceHost Service="crslotus.BwService" %>
