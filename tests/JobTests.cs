using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests : IClassFixture<Apps>
{
	private const string FolderView = "/FolderView/Default.aspx", Gallery = "/ImageGallery/Default.aspx";
	private static readonly string Files = Apps.Root + "001_FolderView/Files/t-", Images = Apps.Root + "003_ImageGallery/Images/t-";
	private readonly Apps apps;

	public JobTests(Apps apps) => this.apps = apps;

	private static string Find(string page, string pattern) => Regex.Match(page, pattern, RegexOptions.Singleline).Groups[1].Value;

	[Fact]
	public void FolderViewListsFiles()
	{
		File.WriteAllText(Files + "list.txt", "12345");
		string page = apps.Get(FolderView);
		Assert.Contains("\"Files/t-list.txt\">t-list.txt</a></td><td>5 bytes</td><td>text/plain<", page);
		Assert.Contains("lbFilesCount\">" + Directory.GetFiles(Apps.Root + "001_FolderView/Files").Length + "<", page);
	}

	[Fact]
	public void FolderViewUploadsThenSavesFiles()
	{
		string page = apps.Get(FolderView), input = Find(page, "name=\"(\\S+)\" type=\"file\"");
		page = apps.Post(FolderView + "?uid=t2", page, [], (input, "t-1.txt", "text/plain", "one"), (input, "t-2.csv", "text/csv", "second"));
		Assert.Contains("<div>t-1.txt (3 bytes)</div><div>t-2.csv (6 bytes)</div>", page);
		page = apps.Post(FolderView, page, ["__EVENTTARGET", "lbSaveFiles"]);
		Assert.Equal("one second", File.ReadAllText(Files + "1.txt") + " " + File.ReadAllText(Files + "2.csv"));
		Assert.Contains("t-2.csv</a>", page);
		Assert.DoesNotContain("<div>", page);
	}

	[Fact]
	public void FolderViewSavesNothingWithoutFiles()
	{
		string[] before = Directory.GetFiles(Apps.Root + "001_FolderView/Files");
		apps.Post(FolderView, apps.Get(FolderView), ["__EVENTTARGET", "lbSaveFiles"]);
		Assert.Equal(before, Directory.GetFiles(Apps.Root + "001_FolderView/Files"));
	}

	[Fact]
	public void FolderViewDeletesFile()
	{
		File.WriteAllText(Files + "del.txt", "");
		string page = apps.Get(FolderView), button = Find(page, "t-del.txt</a>.*?name=\"(\\S+ibDelete)\"");
		apps.Post(FolderView, page, [button + ".x", "1", button + ".y", "1"]);
		Assert.False(File.Exists(Files + "del.txt"));
	}
}
