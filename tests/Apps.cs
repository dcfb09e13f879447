/*
 * Starts the web host through start.sh with PORT and a second free port in MONO_PORT, then waits
 * until FolderView answers, so every test in a class that takes this fixture talks to one running
 * host. Get and Post block on the shared HttpClient, and Post needs the HTML of an earlier
 * response to replay its ASP.NET hidden fields. Dispose stops the host before deleting the t-*
 * files.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

// Starts the applications through start.sh on free ports, drives their pages as a browser does, deletes the tests' t-* files from the upload folders.
public class Apps : IDisposable
{
	/// <summary>
	/// The build output directory plus four parent levels, collapsed by GetFullPath; it must be the
	/// folder that holds start.sh, tests/ and the application folders.
	/// </summary>
	public static readonly string Root = Path.GetFullPath(AppContext.BaseDirectory + "../../../../");
	public readonly int Port = FreePort();
	public readonly HttpClient Client;
	private readonly Process host;

	public Apps()
	{
		ProcessStartInfo start = new ProcessStartInfo(Root + "start.sh");
		start.Environment["PORT"] = Port.ToString();
		start.Environment["MONO_PORT"] = FreePort().ToString();
		host = Process.Start(start)!;
		Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + Port) };
		// Up to 60 tries, one second apart. ContinueWith turns a refused connection into false
		// instead of an exception. After the last failure the constructor returns anyway, and the
		// tests then fail on their own requests.
		for (int i = 0; i < 60 && !Client.GetAsync("/FolderView/Default.aspx").ContinueWith(t => t.IsCompletedSuccessfully && t.Result.IsSuccessStatusCode).Result; i++)
			Thread.Sleep(1000);
	}

	/// <summary>
	/// Binding to port 0 makes the OS choose a port, and stopping the listener frees it for the
	/// host.
	/// </summary>
	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public string Get(string path) => Client.GetStringAsync(path).Result;

	// Posts the form of page: its hidden fields but those named in fields (name, value, ...), then fields and files.
	public string Post(string path, string page, string[] fields, params (string Name, string File, string Type, string Data)[] files)
	{
		MultipartFormDataContent form = new MultipartFormDataContent();
		// The regex matches inputs whose names start with "__" and whose attributes come in the
		// order name, id, value. A name that also appears in fields is skipped, so passing
		// "__EVENTTARGET" replaces the page's empty value.
		foreach (Match hidden in Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
			if (Array.IndexOf(fields, hidden.Groups[1].Value) < 0)
				form.Add(new StringContent(hidden.Groups[2].Value), hidden.Groups[1].Value);
		// fields holds name/value pairs, so an odd length throws.
		for (int i = 0; i < fields.Length; i += 2)
			form.Add(new StringContent(fields[i + 1]), fields[i]);
		foreach (var file in files)
			form.Add(new StringContent(file.Data, null, file.Type), file.Name, file.File);
		// The status code is not checked, so an error page comes back as text.
		return Client.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
	}

	public void Dispose()
	{
		// kill sends SIGTERM to the start.sh process.
		Process.Start("kill", host.Id.ToString()).WaitForExit();
		host.WaitForExit();
		// Only files named t-* are removed, which leaves the applications' own files in place.
		foreach (string folder in new[] { "FolderView/Files", "ImageGallery/Images" })
			foreach (string file in Directory.GetFiles(Root + folder, "t-*"))
				File.Delete(file);
	}
}
