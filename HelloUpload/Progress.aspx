<%@ Page Language="C#" Inherits="HelloUpload.Progress" %>
<%@ Register TagPrefix="mc" Namespace="Mediachase.FileUploader.Web.UI" Assembly="Mediachase.FileUploader" %>
<html>
<head><title>Upload progress</title></head>
<body>
	<form id="ProgressBar" runat="server">
		<mc:FileUploadProgress ID="fuProgress" runat="server" />
	</form>
</body>
</html>
