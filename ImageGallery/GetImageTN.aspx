<%@ Page Language="C#" Inherits="ImageGallery.GetImageTN" %>
