// Stand-in for Mediachase FileUploader, written from the pages' calls: the upload controls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Mediachase.FileUploader.Web.Util;

namespace Mediachase.FileUploader.Web.UI
{
	public class McHtmlInputFile : HtmlInputFile
	{
		public McHtmlInputFile()
		{
			Attributes["multiple"] = "multiple";
		}

		public McHttpPostedFile[] PostedFiles
		{
			get
			{
				List<McHttpPostedFile> posted = new List<McHttpPostedFile>();
				HttpFileCollection files = Context.Request.Files;
				for (int i = 0; i < files.Count; i++)
					if (files.GetKey(i) == Name && files[i].FileName != "")
						posted.Add(new McHttpPostedFile(files[i]));
				return posted.ToArray();
			}
		}
	}

	// Keeps the files posted on every postback in TempFileStorage until ReleaseAll.
	public class FileUploadControl : Control, INamingContainer
	{
		private readonly McHtmlInputFile input = new McHtmlInputFile();

		public FileStreamInfo[] Files
		{
			get { return (FileStreamInfo[])ViewState["Files"] ?? new FileStreamInfo[0]; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Controls.Add(input);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			List<FileStreamInfo> files = new List<FileStreamInfo>(Files);
			foreach (McHttpPostedFile file in input.PostedFiles)
				files.Add(TempFileStorage.Provider.Store(file.FileName, file.InputStream));
			ViewState["Files"] = files.ToArray();
		}

		public void SaveAs(FileStreamInfo info, string path)
		{
			using (Stream stream = TempFileStorage.Provider.GetStream(info.StreamUid))
			using (FileStream file = File.Create(path))
				stream.CopyTo(file);
		}

		public void ReleaseAll()
		{
			foreach (FileStreamInfo info in Files)
				TempFileStorage.Provider.Release(info.StreamUid);
			ViewState.Remove("Files");
		}
	}

	public class FileUploadActions : Control
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"submit\" value=\"Upload\" />");
		}
	}

	public class UploadedFileList : Control
	{
		public string FileUploadControlID { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			foreach (FileStreamInfo info in ((FileUploadControl)NamingContainer.FindControl(FileUploadControlID)).Files)
				writer.Write("<div>{0} ({1})</div>", HttpUtility.HtmlEncode(info.FileName), CommonHelper.FormatBytes(info.Length));
		}
	}

	// Polls the upload-progress module for the upload id of its page's query string, and for a new id
	// that it puts in its form's action when the form is submitted.
	public class FileUploadProgress : Control
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div id=\"" + ClientID + "\"></div><script>(function (d) { function poll(uid) { var x = new XMLHttpRequest(); "
				+ "x.open('GET', '?progress=' + uid); x.onload = function () { var f = x.responseText.split(' '); "
				+ "d.innerHTML = f[0] + ' of ' + f[1] + ' bytes (' + Math.floor(100 * f[0] / f[1] || 0) + '%)'; "
				+ "if (f[1] == 0 || +f[0] < +f[1]) setTimeout(poll, 500, uid); }; x.send(); } "
				+ "var id = /[?&]uid=(\\w+)/.exec(location.search); if (id) poll(id[1]); "
				+ "document.forms[0].addEventListener('submit', function () { var uid = Math.random().toString(36).slice(2); "
				+ "this.action = '?uid=' + uid; poll(uid); }); })(document.getElementById('" + ClientID + "'));</script>");
		}
	}
}
