<%@ WebHandler Language="C#" Class="WebService2.UyeIslemHacmi" %>
