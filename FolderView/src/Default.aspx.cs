/*
 * Lists the files in the folder named by the FolderPath app setting, lets users save uploaded
 * files into it and delete files from it. Page_Init wires the grid and save-button handlers.
 * Saving writes every file held by the upload control into the folder, releases them and rebinds
 * the list. Deleting removes the named file and redirects, so the next GET rebinds through
 * Page_Load.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using Mediachase.FileUploader;
using Mediachase.FileUploader.Web;
using Mediachase.FileUploader.Web.UI;
using Mediachase.FileUploader.Web.Util;

namespace FolderView
{
	public class _Default : System.Web.UI.Page 
	{
		protected HtmlForm form1;
		protected FileUploadActions fuActions;
		protected LinkButton lbSaveFiles;
		protected UploadedFileList fvControl;
		protected FileUploadControl fuControl;
		protected FileUploadProgress fuProgress;
		protected Label lbFilesCount;
		protected Label lbFilesSize;
		protected DataGrid dgFiles;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Binding happens only on the first request, because postbacks keep the grid in view
			// state and each handler refreshes the list itself.
			if (!IsPostBack)
			{
				BindFilesList();
			}
		}

		protected void Page_Init(object sender, System.EventArgs e)
		{
			// Handlers are attached in Page_Init so they exist before postback events are raised.
			dgFiles.ItemCommand += new DataGridCommandEventHandler(dgFiles_ItemCommand);
			lbSaveFiles.Click += new EventHandler(lbSaveFiles_Click);
		}

		private void lbSaveFiles_Click(object sender, EventArgs e)
		{
			string sFolderPath = ConfigurationManager.AppSettings["FolderPath"].ToString();
			string sFullFolderPath = Server.MapPath(sFolderPath);

			DirectoryInfo di = new DirectoryInfo(sFullFolderPath);
			if (di != null)
			{
				FileStreamInfo[] viewFiles = fuControl.Files;
				if (viewFiles != null)
				{
					for (int i = 0; i < viewFiles.Length; i++)
					{
						// Path.GetFileName drops any directory part of the client name, so
						// "C:\docs\a.txt" is stored as "a.txt" in the folder.
						fuControl.SaveAs(viewFiles[i], Path.Combine(sFullFolderPath, Path.GetFileName(viewFiles[i].FileName)));
					}
				}
			}

			// Called whether or not any files were saved.
			fuControl.ReleaseAll();
			BindFilesList();
		}


		private void dgFiles_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			if (e.CommandName == "Delete")
			{
				try
				{
					string sFolderPath = ConfigurationManager.AppSettings["FolderPath"].ToString();
					string sFullFolderPath = Server.MapPath(sFolderPath);
					// The command argument is reduced to a bare file name before joining. Any
					// exception during the check or delete is ignored.
					if (System.IO.File.Exists(Path.Combine(sFullFolderPath, Path.GetFileName(e.CommandArgument.ToString()))))
					{
						System.IO.File.Delete(Path.Combine(sFullFolderPath, Path.GetFileName(e.CommandArgument.ToString())));
					}
				}
				catch (Exception)
				{
				}
			}

			// The redirect issues a fresh GET, so Page_Load rebinds the list.
			Response.Redirect("Default.aspx");
		}

		protected void BindFilesList()
		{
			string sFolderPath = ConfigurationManager.AppSettings["FolderPath"].ToString();
			string sFullFolderPath = Server.MapPath(sFolderPath);
			DirectoryInfo di = new DirectoryInfo(sFullFolderPath);
			if (di != null)
			{
				FileInfo[] viewFiles = di.GetFiles();
				int iFilesCount = 0;
				long iFilesSize = 0;

				// For an empty folder the grid is not bound, and the labels show 0 and the
				// formatted zero size.
				if (viewFiles != null && viewFiles.Length > 0)
				{
					iFilesCount = viewFiles.Length;
					DataTable dt = new DataTable();
					dt.Columns.Add(new DataColumn("Num", typeof(int)));
					dt.Columns.Add(new DataColumn("FileName", typeof(string)));
					dt.Columns.Add(new DataColumn("FileSize", typeof(string)));
					dt.Columns.Add(new DataColumn("FullFileName", typeof(string)));
					dt.Columns.Add(new DataColumn("ContentType", typeof(string)));

					int iCounter = 0;
					foreach (FileInfo fi in viewFiles)
					{
						DataRow dr = dt.NewRow();
						// Num is the 1-based row position.
						dr["Num"] = ++iCounter;
						dr["FileName"] = fi.Name;
						dr["FileSize"] = CommonHelper.FormatBytes(fi.Length);
						// Joins the unmapped configured path with the name, whereas ContentType is
						// resolved from the mapped disk path.
						dr["FullFileName"] = Path.Combine(sFolderPath, Path.GetFileName(fi.Name));
						dr["ContentType"] = Mediachase.FileUploader.Web.Util.ContentType.ResolveByPath(Path.Combine(sFullFolderPath, Path.GetFileName(fi.Name)));
						iFilesSize += fi.Length;

						dt.Rows.Add(dr);
					}

					dgFiles.DataSource = dt.DefaultView;
					dgFiles.DataBind();

					// Items exist only after DataBind. The confirm dialog cancels the delete
					// postback when the user declines.
					foreach (DataGridItem dgi in dgFiles.Items)
					{
						ImageButton ib1 = ((ImageButton)dgi.FindControl("ibDelete"));
						if (ib1 != null)
						{
							ib1.Attributes.Add("onclick", "javascript:return confirm('Delete file?');");
						}
					}
				}

				lbFilesCount.Text = iFilesCount.ToString();
				lbFilesSize.Text = CommonHelper.FormatBytes(iFilesSize);
			}
		}
	}
}
