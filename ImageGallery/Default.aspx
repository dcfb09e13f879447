<%@ Page Language="C#" Inherits="ImageGallery._Default" %>
<%@ Register TagPrefix="mc" Namespace="Mediachase.FileUploader.Web.UI" Assembly="Mediachase.FileUploader" %>
<html>
<head><title>ImageGallery</title></head>
<body>
	<form id="form1" runat="server" enctype="multipart/form-data">
		<mc:FileUploadControl ID="fuControl" runat="server" />
		<mc:FileUploadActions ID="fuActions" runat="server" />
		<mc:FileUploadProgress ID="fuProgress" runat="server" />
		<mc:UploadedFileList ID="fvControl" FileUploadControlID="fuControl" runat="server" />
		<asp:LinkButton ID="lbtnSaveUploaded" runat="server" Text="Save uploaded" />
		<asp:LinkButton ID="lbtnDeleteSelected" runat="server" Text="Delete selected" />
		<asp:DataList ID="dlImages" runat="server" RepeatColumns="4">
			<ItemTemplate>
				<asp:Image runat="server" ImageUrl='<%# "GetImageTN.aspx?FileName=" + Eval("ImageName") %>' Visible='<%# Eval("IsImage") %>' /><br />
				<a href='<%# Eval("ImageUrl") %>'>View</a> <%# Eval("ImageSize") %><br />
				<asp:CheckBox ID="cbDelete" runat="server" Text='<%# Eval("ImageName") %>' />
			</ItemTemplate>
		</asp:DataList>
	</form>
</body>
</html>
