<%@ WebHandler Language="C#" Class="WebService2.UyeBilgileri" %>
