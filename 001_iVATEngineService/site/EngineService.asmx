<%@ WebService Language="C#" Class="iVATEngineService.EngineService" %>
