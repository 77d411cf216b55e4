<%@ ServiceHost Service="crslotus.AgreementService" %>
