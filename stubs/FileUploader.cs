// Stand-in for Mediachase FileUploader, written from the pages' calls: uploaded files and their temporary storage.
using System;
using System.IO;
using System.Web;

namespace Mediachase.FileUploader
{
	[Serializable]
	public class FileStreamInfo
	{
		public string FileName { get; set; }
		public Guid StreamUid { get; set; }
		public long Length { get; set; }
	}

	public class TempFileStorage
	{
		public static readonly TempFileStorage Provider = new TempFileStorage();
		private readonly string folder = Path.Combine(Path.GetTempPath(), "FileUploader");

		public FileStreamInfo Store(string fileName, Stream stream)
		{
			Directory.CreateDirectory(folder);
			FileStreamInfo info = new FileStreamInfo { FileName = fileName, StreamUid = Guid.NewGuid(), Length = stream.Length };
			using (FileStream file = File.Create(PathOf(info.StreamUid)))
				stream.CopyTo(file);
			return info;
		}

		public Stream GetStream(Guid uid)
		{
			return File.OpenRead(PathOf(uid));
		}

		public void Release(Guid uid)
		{
			File.Delete(PathOf(uid));
		}

		private string PathOf(Guid uid)
		{
			return Path.Combine(folder, uid.ToString());
		}
	}
}

namespace Mediachase.FileUploader.Web.Util
{
	public static class CommonHelper
	{
		public static string FormatBytes(long bytes)
		{
			string[] units = { "bytes", "KB", "MB", "GB" };
			double size = bytes;
			int unit = 0;
			for (; size >= 1024 && unit < units.Length - 1; unit++)
				size /= 1024;
			return size.ToString("0.##") + " " + units[unit];
		}
	}

	public static class ContentType
	{
		public static string ResolveByPath(string path)
		{
			return MimeMapping.GetMimeMapping(path);
		}
	}
}
