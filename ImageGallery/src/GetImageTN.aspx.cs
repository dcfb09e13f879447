/*
 * Writes a JPEG thumbnail of one file from the FolderPath folder straight to the response. The
 * file is named by the FileName request value. Page_Load calls GetTN on every request. The longer
 * side is scaled to MaxTNDimension and the aspect ratio is kept. The response is ended after the
 * image, so no page markup follows it.
 */
namespace ImageGallery
{
	/// <summary>
	/// Thumbnail generator
	/// </summary>
	public class GetImageTN : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected string FileName
    {
      get
      {
        if (Request["FileName"] != null)
          return Request["FileName"];
        return string.Empty;
      }
    }

		protected void Page_Load(object sender, System.EventArgs e)
		{
			GetTN();
		}

    protected void GetTN()
    {
      string FolderPath = System.Configuration.ConfigurationManager.AppSettings["FolderPath"];
      string FolderRealPath = Server.MapPath(FolderPath);
      int MaxTNDimension = int.Parse( System.Configuration.ConfigurationManager.AppSettings["MaxTNDimension"]);

      // GetFileName keeps only the name part of the request value, so the file is always looked up
      // in the configured folder.
      System.Drawing.Image img = System.Drawing.Image.FromFile(System.IO.Path.Combine(FolderRealPath, System.IO.Path.GetFileName(FileName)));
      if (img != null)
      {
        // GetThumbnailImage requires an abort delegate, and ThumbnailCallback always returns
        // false.
        System.Drawing.Image.GetThumbnailImageAbort imageCallBack = new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback);

        int imageHeight = img.Height;
        int imageWidth = img.Width;
        int maxPixels = (imageHeight > imageWidth) ? imageHeight : imageWidth;

        // With MaxTNDimension 100, an 800x600 image gives maxPixels 800, width 100 and height
        // floor(75) = 75. A 300x900 image gives width floor(33.3) = 33 and height 100.
        int TNHeigth = (int)System.Math.Floor(MaxTNDimension*1.0*imageHeight/maxPixels);
        int TNWidth = (int)System.Math.Floor(MaxTNDimension*1.0*imageWidth/maxPixels);

        System.Drawing.Image TNImg = img.GetThumbnailImage(TNWidth, TNHeigth, imageCallBack, System.IntPtr.Zero);

        //Save image to output
        Response.Clear();
        Response.ContentType = "image/jpeg";
        TNImg.Save(Response.OutputStream, System.Drawing.Imaging.ImageFormat.Jpeg);

        TNImg.Dispose();
				img.Dispose();

        Response.End();

      }
    }

		public bool ThumbnailCallback() { return false; }
	}
}
