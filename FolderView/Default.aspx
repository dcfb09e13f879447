<%@ Page Language="C#" Inherits="FolderView._Default" %>
<%@ Register TagPrefix="mc" Namespace="Mediachase.FileUploader.Web.UI" Assembly="Mediachase.FileUploader" %>
<html>
<head><title>FolderView</title></head>
<body>
	<form id="form1" runat="server" enctype="multipart/form-data">
		<mc:FileUploadControl ID="fuControl" runat="server" />
		<mc:FileUploadActions ID="fuActions" runat="server" />
		<mc:FileUploadProgress ID="fuProgress" runat="server" />
		<mc:UploadedFileList ID="fvControl" FileUploadControlID="fuControl" runat="server" />
		<asp:LinkButton ID="lbSaveFiles" runat="server" Text="Save files" />
		<p>Files: <asp:Label ID="lbFilesCount" runat="server" />, total size: <asp:Label ID="lbFilesSize" runat="server" /></p>
		<asp:DataGrid ID="dgFiles" runat="server" AutoGenerateColumns="false">
			<Columns>
				<asp:BoundColumn DataField="Num" HeaderText="#" />
				<asp:HyperLinkColumn DataTextField="FileName" DataNavigateUrlField="FullFileName" HeaderText="Name" />
				<asp:BoundColumn DataField="FileSize" HeaderText="Size" />
				<asp:BoundColumn DataField="ContentType" HeaderText="Content type" />
				<asp:TemplateColumn>
					<ItemTemplate><asp:ImageButton ID="ibDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("FileName") %>' AlternateText="Delete" /></ItemTemplate>
				</asp:TemplateColumn>
			</Columns>
		</asp:DataGrid>
	</form>
</body>
</html>
