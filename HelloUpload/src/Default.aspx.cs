/*
 * Handles the upload button's server click by writing a success caption, then one block per file
 * the McHtmlInputFile control received with its name, length in bytes and content type, and ends
 * the response so the page markup never renders.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Mediachase.FileUploader.Web;
using Mediachase.FileUploader.Web.UI;

namespace HelloUpload
{
	public class _Default : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected Mediachase.FileUploader.Web.UI.McHtmlInputFile mcHtmlInputFile;
    protected System.Web.UI.HtmlControls.HtmlInputSubmit btnUpload;

    protected void Page_Load(object sender, System.EventArgs e)
		{
		}

    protected void btnUpload_ServerClick(object sender, System.EventArgs e)
    {
      this.Response.Write(
        @"<DIV ms_positioning=""FlowLayout"" id=""Caption"" style=""FONT-SIZE: large; FONT-FAMILY: 'Arial Black'"">Files is successfully uploaded.</DIV>");
      
      foreach (McHttpPostedFile file in this.mcHtmlInputFile.PostedFiles)
        this.Response.Write(string.Format(
          "<hr>File Name: '{0}'<br>Content Length: {1} bytes<br>Content Type: '{2}'<hr>",
          HttpUtility.HtmlEncode(file.FileName), file.ContentLength, HttpUtility.HtmlEncode(file.ContentType)));

      this.Response.End();
    }
	}
}
