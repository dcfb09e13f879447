/*
 * Drives the FolderView, HelloUpload and ImageGallery pages through the shared Apps host and
 * checks both the returned HTML and the files on disk. Postbacks reuse the page from the previous
 * request, because Apps.Post takes its view state and event validation from that HTML. Every file
 * a test creates starts with "t-" and carries a number or name of its own, so the tests don't
 * share files and Apps.Dispose can delete them afterwards.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests : IClassFixture<Apps>
{
	private const string FolderView = "/FolderView/Default.aspx", Gallery = "/ImageGallery/Default.aspx";
	/// <summary>
	/// These are prefixes ending in "t-", so Files + "list.txt" is FolderView/Files/t-list.txt.
	/// </summary>
	private static readonly string Files = Apps.Root + "FolderView/Files/t-", Images = Apps.Root + "ImageGallery/Images/t-";
	private readonly Apps apps;

	public JobTests(Apps apps) => this.apps = apps;

	/// <summary>
	/// A failed match gives "" and not null. Singleline lets ".*?" run across lines.
	/// </summary>
	private static string Find(string page, string pattern) => Regex.Match(page, pattern, RegexOptions.Singleline).Groups[1].Value;

	[Fact]
	public void FolderViewListsFiles()
	{
		File.WriteAllText(Files + "list.txt", "12345");
		string page = apps.Get(FolderView);
		Assert.Contains("\"Files/t-list.txt\">t-list.txt</a></td><td>5 bytes</td><td>text/plain<", page);
		// The shown count must equal every file in the folder when the page is read, not only the
		// test's own files.
		Assert.Contains("lbFilesCount\">" + Directory.GetFiles(Apps.Root + "FolderView/Files").Length + "<", page);
	}

	[Fact]
	public void FolderViewUploadsThenSavesFiles()
	{
		string page = apps.Get(FolderView), input = Find(page, "name=\"(\\S+)\" type=\"file\"");
		// "?uid=t2" makes the progress module read the body. Both files go under the same input
		// name, and the listed sizes are 3 and 6 bytes because "one" and "second" are that long.
		page = apps.Post(FolderView + "?uid=t2", page, [], (input, "t-1.txt", "text/plain", "one"), (input, "t-2.csv", "text/csv", "second"));
		Assert.Contains("<div>t-1.txt (3 bytes)</div><div>t-2.csv (6 bytes)</div>", page);
		// Posting the returned page carries the stored file list in its view state to the
		// lbSaveFiles postback.
		page = apps.Post(FolderView, page, ["__EVENTTARGET", "lbSaveFiles"]);
		Assert.Equal("one second", File.ReadAllText(Files + "1.txt") + " " + File.ReadAllText(Files + "2.csv"));
		Assert.Contains("t-2.csv</a>", page);
		// No <div> left means the uploaded list was cleared after saving.
		Assert.DoesNotContain("<div>", page);
	}

	[Fact]
	public void FolderViewSavesNothingWithoutFiles()
	{
		string[] before = Directory.GetFiles(Apps.Root + "FolderView/Files");
		apps.Post(FolderView, apps.Get(FolderView), ["__EVENTTARGET", "lbSaveFiles"]);
		Assert.Equal(before, Directory.GetFiles(Apps.Root + "FolderView/Files"));
	}

	[Fact]
	public void FolderViewDeletesFile()
	{
		File.WriteAllText(Files + "del.txt", "");
		string page = apps.Get(FolderView), button = Find(page, "t-del.txt</a>.*?name=\"(\\S+ibDelete)\"");
		// An image button posts name.x and name.y click coordinates, and ASP.NET treats these as a
		// click on that button.
		apps.Post(FolderView, page, [button + ".x", "1", button + ".y", "1"]);
		Assert.False(File.Exists(Files + "del.txt"));
	}

	[Fact]
	public void HelloUploadListsPostedFiles()
	{
		string page = apps.Post("/HelloUpload/Default.aspx", apps.Get("/HelloUpload/Default.aspx"), ["btnUpload", "Upload"],
			("mcHtmlInputFile", "a.txt", "text/plain", "abc"), ("mcHtmlInputFile", "b.png", "image/png", "12345"));
		Assert.Contains("successfully uploaded.</DIV><hr>File Name: 'a.txt'<br>Content Length: 3 bytes<br>Content Type: 'text/plain", page);
		Assert.Contains("<hr>File Name: 'b.png'<br>Content Length: 5 bytes<br>Content Type: 'image/png", page);
	}

	[Fact]
	public void HelloUploadProgressGrowsToTotal()
	{
		Assert.Contains("id=\"fuProgress\"", apps.Get("/HelloUpload/Progress.aspx?uid=t5"));
		// A raw socket lets the test control when each part of the body arrives. The body is
		// 200000 'x' characters wrapped in multipart headers and a closing boundary, so it is a
		// little over 200000 bytes.
		byte[] body = Encoding.ASCII.GetBytes("--b\r\nContent-Disposition: form-data; name=\"f\"; filename=\"f\"\r\n\r\n" + new string('x', 200000) + "\r\n--b--\r\n");
		using TcpClient tcp = new TcpClient("127.0.0.1", apps.Port) { ReceiveTimeout = 30000 };
		NetworkStream stream = tcp.GetStream();
		stream.Write(Encoding.ASCII.GetBytes("POST /HelloUpload/Default.aspx?uid=t5 HTTP/1.1\r\nHost: a\r\nConnection: close\r\n"
			+ "Content-Type: multipart/form-data; boundary=b\r\nContent-Length: " + body.Length + "\r\n\r\n"));
		long received = 0;
		// Four 50000-byte chunks, each followed by a 400 ms pause. After each chunk the total must
		// be the full Content-Length, and the received count must have grown while staying below
		// that total.
		for (int sent = 0; sent < 200000; sent += 50000)
		{
			stream.Write(body, sent, 50000);
			Thread.Sleep(400);
			long[] figures = Progress();
			Assert.Equal(body.Length, figures[1]);
			Assert.InRange(figures[0], received + 1, body.Length - 1);
			received = figures[0];
		}
		// The last bytes finish the body, and reading the response to its end lets the request
		// complete before the final check.
		stream.Write(body, 200000, body.Length - 200000);
		stream.CopyTo(Stream.Null);
		Assert.Equal([body.Length, body.Length], Progress());
	}

	/// <summary>
	/// The module answers "received total", for example "50000 200123".
	/// </summary>
	private long[] Progress() => apps.Get("/HelloUpload/Progress.aspx?progress=t5").Split(' ').Select(long.Parse).ToArray();

	[Fact]
	public void GalleryShowsThumbnailsOfImagesOnly()
	{
		File.Copy(Apps.Root + "tests/wide.png", Images + "6.png", true);
		File.WriteAllText(Images + "6.txt", "");
		string page = apps.Get(Gallery);
		Assert.Contains("<img src=\"GetImageTN.aspx?FileName=t-6.png\"", page);
		Assert.Contains(">t-6.txt</label>", page);
		Assert.DoesNotContain("FileName=t-6.txt", page);
	}

	[Fact]
	public async Task ThumbnailKeepsAspect()
	{
		File.Copy(Apps.Root + "tests/wide.png", Images + "7 a.png", true);
		// "+" in the query decodes to a space, so this asks for "t-7 a.png".
		HttpResponseMessage response = await apps.Client.GetAsync("/ImageGallery/GetImageTN.aspx?FileName=t-7+a.png");
		Assert.Equal("image/jpeg", response.Content.Headers.ContentType!.MediaType);
		byte[] jpeg = await response.Content.ReadAsByteArrayAsync();
		// Looks for the JPEG SOF0 marker FF C0. The frame's height is in the bytes at offsets 5–6
		// and its width in 7–8, both big-endian, so the test expects 50 high and 100 wide.
		int frame = Enumerable.Range(2, jpeg.Length - 9).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
		Assert.Equal((50, 100), (jpeg[frame + 5] << 8 | jpeg[frame + 6], jpeg[frame + 7] << 8 | jpeg[frame + 8]));
		// A name that climbs out of the image folder with "../" must not be served.
		response = await apps.Client.GetAsync("/ImageGallery/GetImageTN.aspx?FileName=../../tests/wide.png");
		Assert.False(response.IsSuccessStatusCode);
	}

	[Fact]
	public void GallerySavesUploadedFiles()
	{
		string page = apps.Get(Gallery);
		// One post both uploads the file and fires lbtnSaveUploaded.
		page = apps.Post(Gallery, page, ["__EVENTTARGET", "lbtnSaveUploaded"], (Find(page, "name=\"(\\S+)\" type=\"file\""), "t-8.txt", "text/plain", "saved"));
		Assert.Equal("saved", File.ReadAllText(Images + "8.txt"));
		Assert.Contains(">t-8.txt</label>", page);
	}

	[Fact]
	public void GalleryDeletesCheckedFilesOnly()
	{
		foreach (string name in new[] { "9 a.txt", "9b.txt", "9c.txt" })
			File.WriteAllText(Images + name, "");
		// The checkbox is found by its name followed by its label, whose text shows the space in
		// "t-9 a.txt" as "+", hence "9\\+a.txt".
		string page = apps.Get(Gallery), box = "name=\"(\\S+cbDelete)\" /><label[^>]*>t-";
		// "on" is what a browser sends for a checked box. t-9c.txt's box is left out, which is how
		// an unchecked box is posted.
		apps.Post(Gallery, page, ["__EVENTTARGET", "lbtnDeleteSelected", Find(page, box + "9\\+a.txt<"), "on", Find(page, box + "9b.txt<"), "on"]);
		Assert.Equal([Images + "9c.txt"], Directory.GetFiles(Apps.Root + "ImageGallery/Images", "t-9*"));
	}
}
