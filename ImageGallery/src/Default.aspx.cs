/*
 * Manages a folder of files named by the FolderPath app setting, which Server.MapPath turns into a
 * physical directory in every method. On the first GET, BindGallery lists the folder's files in
 * the DataList. The save button copies each file held by the upload control's temporary storage
 * into the folder. The delete button removes the files whose item checkboxes are ticked. Both
 * handlers end by redirecting to Default.aspx, so the list is rebuilt from disk on the next GET.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;

using Mediachase.FileUploader;
using Mediachase.FileUploader.Web;
using Mediachase.FileUploader.Web.UI;
using Mediachase.FileUploader.Web.Util;

namespace ImageGallery
{
    /// <summary>
    /// Gallery page: lists, uploads and deletes files.
    /// </summary>
    public class _Default : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected FileUploadActions fuActions;
        protected UploadedFileList fvControl;
        protected FileUploadControl fuControl;
        protected FileUploadProgress fuProgress;
        protected LinkButton lbtnSaveUploaded;
        protected LinkButton lbtnDeleteSelected;
        protected DataList dlImages;

        #region Event Handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            // On postback the list is not rebound, so the checkboxes the user ticked are still in
            // the DataList items when lbtnDeleteSelected_Click reads them.
            if (!IsPostBack)
            {
                BindGallery();
            }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // The handlers are attached during Init so they are in place before ASP.NET raises
            // postback click events.
            this.lbtnDeleteSelected.Click += new EventHandler(this.lbtnDeleteSelected_Click);
            this.lbtnSaveUploaded.Click += new EventHandler(this.lbtnSaveUploaded_Click);
        }

        private void lbtnSaveUploaded_Click(object sender, System.EventArgs e)
        {
            string FolderPath = ConfigurationManager.AppSettings["FolderPath"].ToString();
            string FolderRealPath = Server.MapPath(FolderPath);
            DirectoryInfo dir = new DirectoryInfo(FolderRealPath);
            if (dir != null)
            {
                FileStreamInfo[] files = this.fuControl.Files;
                if (files != null)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        // GetFileName drops any directory part of the client's file name, so
                        // "C:\pics\a.jpg" is saved as "a.jpg". FileMode.Create overwrites an
                        // existing file with the same name.
                        System.IO.FileStream fs = new System.IO.FileStream(System.IO.Path.Combine(FolderRealPath, System.IO.Path.GetFileName(files[i].FileName)), System.IO.FileMode.Create);
                        System.IO.BinaryReader reader = new System.IO.BinaryReader(TempFileStorage.Provider.GetStream(files[i].StreamUid));
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs);
                        // The whole upload is read into memory in one call. The stored stream is
                        // fetched again only to get its Length, which is cast to int for
                        // ReadBytes.
                        writer.Write(reader.ReadBytes((int)TempFileStorage.Provider.GetStream(files[i].StreamUid).Length));
                        writer.Flush();
                        writer.Close();
                        reader.Close();
                        fs.Close();
                    }
                }
            }

            // The redirect makes the browser issue a fresh GET, so Page_Load rebinds and the new
            // files appear.
            Response.Redirect("Default.aspx");

        }

        private void lbtnDeleteSelected_Click(object sender, EventArgs e)
        {
            string FolderPath = ConfigurationManager.AppSettings["FolderPath"];
            string FolderRealPath = Server.MapPath(FolderPath);

            foreach (DataListItem item in dlImages.Items)
            {
                CheckBox cb = (CheckBox)item.FindControl("cbDelete");
                if (cb != null && cb.Checked)
                {
                    // The checkbox text is URL-decoded to get the file name, so "my+photo.jpg"
                    // becomes "my photo.jpg".
                    FileInfo fi = new FileInfo(Path.Combine(FolderRealPath, Server.UrlDecode(cb.Text)));
                    if (fi != null )
                    {
                       try
                      {
                        // A failed delete is ignored and the loop goes on to the next ticked item.
                        fi.Delete();
                      }
                       catch
                       {}
                    }
                }

            }

      Response.Redirect("Default.aspx");
        }
        #endregion
        #region Common Methodes
        protected void BindGallery()
        {
          string FolderPath = ConfigurationManager.AppSettings["FolderPath"];
          string FolderRealPath = Server.MapPath(FolderPath);
          DirectoryInfo dir = new DirectoryInfo(FolderRealPath);

          if (dir != null)
          {
            FileInfo[] files = dir.GetFiles();
            // When the folder is empty, nothing is bound and the DataList is left as it was.
            if (files != null && files.Length > 0)
            {
              DataTable dt = new DataTable();
              dt.Columns.Add(new DataColumn("ImageName", typeof(string)));
              dt.Columns.Add(new DataColumn("ImageUrl", typeof(string)));
              dt.Columns.Add(new DataColumn("ImageSize", typeof(string)));
              dt.Columns.Add(new DataColumn("IsImage", typeof(bool)));

              DataRow dr;
              foreach (FileInfo fi in files)
              {
                dr = dt.NewRow();
                // The name is stored URL-encoded, and the delete handler decodes it again.
                dr["ImageName"] = Server.UrlEncode(fi.Name);
                // ImageUrl joins the virtual folder path and the file name, so it is a URL-style
                // path and not a disk path.
                dr["ImageUrl"] = Path.Combine(FolderPath, fi.Name);
                dr["ImageSize"] = CommonHelper.FormatBytes(fi.Length);
                // The MIME type is resolved from the file extension, so "a.png" gives "image/png"
                // and IsImage is true.
                dr["IsImage"] = Mediachase.FileUploader.Web.Util.ContentType.ResolveByPath(fi.Name).StartsWith("image");
                dt.Rows.Add(dr);
              }

              dlImages.DataSource = dt.DefaultView;
              dlImages.DataBind();
            }
          }
       
        }
        #endregion
    }
}
