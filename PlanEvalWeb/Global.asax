<%@ Application Inherits="PlanEvalWeb.MvcApplication" Language="C#" %>
