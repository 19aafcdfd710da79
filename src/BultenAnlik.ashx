<%@ WebHandler Language="C#" Class="WebService2.BultenAnlik" %>
