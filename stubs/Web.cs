// Stand-in for Mediachase FileUploader, written from the pages' calls: posted files and the upload-progress module.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Web;

namespace Mediachase.FileUploader.Web
{
	public class McHttpPostedFile
	{
		private readonly HttpPostedFile file;

		public McHttpPostedFile(HttpPostedFile file)
		{
			this.file = file;
		}

		public string FileName { get { return file.FileName; } }
		public int ContentLength { get { return file.ContentLength; } }
		public string ContentType { get { return file.ContentType; } }
		public Stream InputStream { get { return file.InputStream; } }
	}

	// A multipart POST with ?uid=ID is read in chunks, counting bytes received of total under ID;
	// any request with ?progress=ID is answered "received total".
	public class UploadProgressModule : IHttpModule
	{
		private static readonly ConcurrentDictionary<string, long[]> uploads = new ConcurrentDictionary<string, long[]>();

		public void Init(HttpApplication application)
		{
			application.BeginRequest += new EventHandler(OnBeginRequest);
		}

		public void Dispose()
		{
		}

		private void OnBeginRequest(object sender, EventArgs e)
		{
			HttpApplication application = (HttpApplication)sender;
			HttpRequest request = application.Request;
			string id = request.QueryString["progress"];
			if (id != null)
			{
				long[] figures = uploads.GetOrAdd(id, new long[2]);
				application.Response.ContentType = "text/plain";
				application.Response.Write(figures[0] + " " + figures[1]);
				application.CompleteRequest();
				return;
			}
			id = request.QueryString["uid"];
			if (id == null || request.HttpMethod != "POST" || !request.ContentType.StartsWith("multipart/form-data"))
				return;
			long[] progress = uploads[id] = new long[] { 0, request.ContentLength };
			byte[] body = new byte[request.ContentLength];
			Stream input = request.GetBufferlessInputStream();
			for (int read = 1; read > 0 && progress[0] < body.Length; progress[0] += read)
				read = input.Read(body, (int)progress[0], Math.Min(8192, body.Length - (int)progress[0]));
			typeof(HttpRequest).GetField("input_stream", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(request, new MemoryStream(body, 0, (int)progress[0], false, true));
		}
	}
}
