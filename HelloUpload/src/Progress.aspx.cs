/*
 * Code-behind for a page that declares a form and a FileUploadProgress control; its load handler
 * is empty, so all behaviour comes from the declared controls.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace HelloUpload
{
	public class Progress : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm ProgressBar;
		protected Mediachase.FileUploader.Web.UI.FileUploadProgress fuProgress;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
