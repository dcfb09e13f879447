<%@ Page Language="C#" Inherits="HelloUpload._Default" %>
<%@ Register TagPrefix="mc" Namespace="Mediachase.FileUploader.Web.UI" Assembly="Mediachase.FileUploader" %>
<html>
<head><title>HelloUpload</title></head>
<body>
	<form id="form1" runat="server" enctype="multipart/form-data">
		<mc:McHtmlInputFile ID="mcHtmlInputFile" runat="server" />
		<input type="submit" id="btnUpload" runat="server" value="Upload" onserverclick="btnUpload_ServerClick"
			onclick="var uid = Math.random().toString(36).slice(2); form.action = 'Default.aspx?uid=' + uid; open('Progress.aspx?uid=' + uid, 'progress', 'width=400,height=120');" />
	</form>
</body>
</html>
