<%@ WebHandler Language="C#" Class="WebService2.Handler1" %>
