<%@ WebService Language="C#" Class="FileStore.WebService.FileStoreService, FileStore.WebService" %>
