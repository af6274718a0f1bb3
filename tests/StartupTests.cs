/*
 * Drives the start scene through the Player host and checks what it leaves behind. It covers the
 * update check against version, changelog and update files served as local file URIs, and the data
 * folder taken from a prefs file or the file browser. It also covers the language passed on the
 * command line to a separately started Example process, and the workspace scene's return to start
 * when no data folder is set. The constructor clears the player, the three update URLs and the
 * data folder so no test inherits another's state, and Dispose undoes the same settings. Tests
 * load the scene with Start, then advance frames or wait with Settle before reading objects found
 * by path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>The start scene: update check, data folder search, language from the command line, and the workspace's way back.</summary>
public class StartupTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own temp folder holding the prefs file and every served file,
	/// and Dispose deletes it recursively.
	/// </summary>
	readonly string _dir = Directory.CreateTempSubdirectory("startup-").FullName;
	/// <summary>
	/// Only the update download test sets this, to the file saved outside _dir; while it stays null
	/// Dispose has nothing extra to delete.
	/// </summary>
	string _download;

	public StartupTests()
	{
		Player.Reset();
		// Points player prefs at a file in the test folder, so the prefs that DataFolder writes
		// are the ones the start scene reads.
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(_dir, "prefs.txt"));
		foreach (var v in new[] { "EXAMPLE_VERSION_URL", "EXAMPLE_CHANGELOG_URL", "EXAMPLE_UPDATE_URL" })
			System.Environment.SetEnvironmentVariable(v, null);
		// global:: is needed because System.Environment is also in scope; with the folder unset,
		// only the prefs or the browser can supply it.
		global::Environment.Instance.DarkSoulsDataDir = null;
	}

	public void Dispose()
	{
		// Reset runs while PLAYERPREFS_PATH still points into the temp folder, so prefs written as
		// the scenes shut down land there before the folder is deleted.
		Player.Reset();
		System.Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", null);
		Directory.Delete(_dir, true);
		if (_download != null) File.Delete(_download);
	}

	/// <summary>
	/// Returns a file URI for a name in the test folder, writing text first when given. With text
	/// null no file is created, so fetching the URI finds nothing, which is what the "missing" and
	/// "fail" cases rely on.
	/// </summary>
	string Url(string name, string text = null)
	{
		var path = Path.Combine(_dir, name);
		if (text != null) File.WriteAllText(path, text);
		return new Uri(path).AbsoluteUri;
	}

	// A folder holding the four root archives (empty files pass the check), named in a prefs file.
	string DataFolder(string prefs = "")
	{
		// CreateDirectory returns the existing folder when called again, as the second DataFolder
		// call after Reset does.
		var data = Directory.CreateDirectory(Path.Combine(_dir, "data")).FullName;
		for (int i = 0; i < 4; i++) File.WriteAllBytes(Path.Combine(data, $"dvdbnd{i}.bhd5"), new byte[0]);
		// The given prefs lines come first and the install directory line last; for example
		// "Version=1\nLanguage=English\n" yields three lines.
		File.WriteAllText(Path.Combine(_dir, "prefs.txt"), prefs + "DkSInstallDir=" + data + "\n");
		return data;
	}

	static void Start()
	{
		Scenes.Register();
		Player.LoadScene(Scenes.StartScene);
	}

	// Runs until the check has read every answer.
	static void Settle() => Assert.True(Player.Wait());

	/// <summary>
	/// Sends only OnClick, unlike TestScene.Click, which sends the two OnPress messages first.
	/// </summary>
	static void Click(string path) => TestScene.Find(path).SendMessage("OnClick");

	/// <summary>
	/// The update check counts as over when its Version panel is hidden and VersionCheck is
	/// disabled, and control has passed to InitEnvironment.
	/// </summary>
	static bool Finished() => !TestScene.Find("Start UI/Version").activeSelf && !TestScene.Find("Version Check").GetComponent<VersionCheck>().enabled
		&& TestScene.Find("Init Environment").GetComponent<InitEnvironment>().enabled;

	[Theory]
	[InlineData("same")]
	[InlineData("missing")]
	public void UpdateCheckFinishesOnSameVersionOrNoAnswer(string answer)
	{
		// "same" serves 1.0, matching the running version shown in the label; "missing" points at
		// a file that is never written.
		System.Environment.SetEnvironmentVariable("EXAMPLE_VERSION_URL", answer == "same" ? Url("version.txt", "1.0") : Url("none.txt"));
		Start();
		Assert.Equal("Version 1.0", TestScene.Find("Start UI/Info").GetComponent<UILabel>().text);
		Assert.True(TestScene.Find("Start UI/Version").activeSelf);
		Settle();
		Assert.True(Finished());
		// Neither answer leads to a question, so no dialog opens.
		Assert.False(TestScene.Find("Start UI/Modal Dialog").activeSelf);
	}

	[Theory]
	[InlineData("Yes")]
	[InlineData("No")]
	[InlineData("fail")]
	public void NewVersionShowsChangelogAndAsksToDownload(string answer)
	{
		// A unique name, because the download lands in the shared temp folder rather than _dir,
		// and Dispose deletes it by this name.
		string name = "update-" + Guid.NewGuid().ToString("N") + ".zip";
		System.Environment.SetEnvironmentVariable("EXAMPLE_VERSION_URL", Url("version.txt", "2.0"));
		System.Environment.SetEnvironmentVariable("EXAMPLE_CHANGELOG_URL", Url("changelog.txt", "2.0: faster"));
		// location.txt holds the update file's URI; for "fail" that file is never written, so the
		// download itself fails.
		System.Environment.SetEnvironmentVariable("EXAMPLE_UPDATE_URL", Url("location.txt", answer == "fail" ? Url(name) : Url(name, "PK-update")));
		Start();
		// Each fetch ends before the next command, as local files do: the version's before the first frame reads it,
		// the changelog's and update location's before the wait.
		Thread.Sleep(200);
		Player.Frame();
		Thread.Sleep(200);
		Settle();
		Assert.True(TestScene.Find("Start UI/Version/Changelog").activeSelf);
		Assert.Equal("2.0: faster", TestScene.Find("Start UI/Version/Changelog/Text").GetComponent<UILabel>().text);
		Assert.True(TestScene.Find("Start UI/Modal Dialog").activeSelf);
		Assert.Equal("Update available", TestScene.Find("Start UI/Modal Dialog/Title").GetComponent<UILabel>().text);
		Assert.False(TestScene.Find("Start UI/Modal Dialog/Ok").activeSelf);
		Assert.False(Finished());

		// "fail" also answers Yes; the failure comes from the missing update file, not from the
		// choice.
		Click(answer == "No" ? "Start UI/Modal Dialog/No" : "Start UI/Modal Dialog/Yes");
		Assert.False(TestScene.Find("Start UI/Modal Dialog").activeSelf);
		// Declining ends the check at once, with no download started.
		if (answer == "No") { Assert.True(Finished()); return; }
		Assert.True(TestScene.Find("Start UI/Version/Loading Bar").activeSelf);
		Settle();
		if (answer == "fail")
		{
			// After a failure the dialog returns with only Ok, and the check stays unfinished
			// until Ok is clicked.
			Assert.True(TestScene.Find("Start UI/Modal Dialog/Ok").activeSelf);
			Assert.Equal("Update failed", TestScene.Find("Start UI/Modal Dialog/Title").GetComponent<UILabel>().text);
			Assert.False(Finished());
			Click("Start UI/Modal Dialog/Ok");
			Assert.True(Finished());
			return;
		}
		// Saved into the temp folder, and the stand-in explorer (beside the program) was found: the check did not end on an error.
		_download = Path.Combine(Path.GetTempPath(), name);
		Assert.Equal("PK-update", File.ReadAllText(_download));
		Assert.True(TestScene.Find("Start UI/Version/Download Complete").activeSelf);
		Assert.False(Finished());
		Click("Start UI/Version/Download Complete/Continue");
		Assert.True(Finished());
	}

	[Fact]
	public void DataFolderFromPrefsLoadsWorkspace()
	{
		var data = DataFolder();
		// With one of the four archives missing the folder is rejected and no Workspace root
		// appears.
		File.Delete(Path.Combine(data, "dvdbnd3.bhd5"));
		Start();
		Player.Wait();
		Assert.DoesNotContain(Player.Roots, g => g.name == "Workspace");

		// The second pass rebuilds all four archives under the same prefs, and this time the
		// folder is accepted and kept in prefs.
		Player.Reset();
		DataFolder();
		Start();
		Player.Wait();
		Assert.NotNull(TestScene.Find("Workspace").GetComponent<Workspace>());
		Assert.Equal(data, global::Environment.Instance.DarkSoulsDataDir);
		Assert.Contains("DkSInstallDir=" + data, File.ReadAllLines(Path.Combine(_dir, "prefs.txt")));
	}

	[Fact]
	public void CancelledBrowserShowsErrorAndQuitsAfterThreeSeconds()
	{
		Start();
		Player.Wait();
		// The browser opens at C:\, which this system lacks: it first shows that error, then the user cancels.
		foreach (var button in new[] { "OK", "Cancel" })
		{
			// The error label is checked empty before each click, so the quitting message appears
			// only after the cancel.
			Assert.Equal("", TestScene.Find("Start UI/Error").GetComponent<UILabel>().text);
			Player.ClickGui(button);
			Player.Frame();
		}
		Assert.Equal("Game data folder not found. Quitting.", TestScene.Find("Start UI/Error").GetComponent<UILabel>().text);
		// The quit delay is checked from both sides: no request after 175 frames, and one after 10
		// more.
		Player.Frames(175);
		Assert.False(Player.QuitRequested);
		Player.Frames(10);
		Assert.True(Player.QuitRequested);
		Assert.Null(global::Environment.Instance.DarkSoulsDataDir);

		// The browser lists a folder given with forward slashes, and asks before a save replaces a file there.
		File.WriteAllText(Path.Combine(_dir, "a.txt"), "");
		// FileBrowser is looked up by name in the assembly holding ModalDialog and driven through
		// reflection.
		var browser = TestScene.Find("File Browser").GetComponent(typeof(ModalDialog).Assembly.GetType("FileBrowser"));
		string saved = null;
		browser.GetType().GetMethod("SetPath").Invoke(browser, new object[] { _dir + "/" });
		browser.GetType().GetMethod("SaveFileWindow").Invoke(browser, new object[] { (Action<string>)(p => saved = p) });
		foreach (var button in new[] { "a.txt", "Save" })
		{
			Player.ClickGui(button);
			Player.Frame();
		}
		// Saving over the existing a.txt does not call back yet; only the Replace confirmation
		// delivers the path.
		Assert.Null(saved);
		Player.ClickGui("Replace");
		Player.Frames(2);
		Assert.Equal(Path.Combine(_dir, "a.txt"), saved);
	}

	// Runs the example in the test's folder with the given settings and input; its output.
	async Task<string> Example(string input, string scene = null, params string[] args)
	{
		// Output is decoded as UTF-8 so the Japanese language name can be matched.
		var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
		psi.Environment["EXAMPLE_FIRST_SCENE"] = scene;
		foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll") }.Concat(args)) psi.ArgumentList.Add(a);
		using var p = Process.Start(psi);
		// Reading starts before input is written so the child cannot stall on a full output pipe.
		// The child gets up to 60 seconds to exit, and on timeout the whole process tree is killed
		// before the collected output is returned.
		var output = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(input);
		p.StandardInput.Close();
		if (!p.WaitForExit(60000)) p.Kill(true);
		return await output;
	}

	[Fact]
	public async Task LanguageFromCommandLineReachesOptions_ScreenCommandFitsBackground()
	{
		DataFolder("Version=1\nLanguage=English\n");
		// The prefs say English, but -lang jp wins, so the language popup shows the Japanese name;
		// the screen command then resizes the background to 800 by 600.
		string output = await Example("wait\ndump Workspace UI/Options/Language\nscreen 800 600\ndump Workspace UI/Background\nquit\n", null, "-lang", "jp");
		Assert.Contains("UIPopupList: \"日本語\"", output);
		Assert.Contains("UIWidget: 800x600", output);
		Assert.Contains("BoxCollider: size (800, 600, 1)", output);
	}

	[Fact]
	public async Task WorkspaceWithoutDataFolderGoesBackToStart()
	{
		// The output is split at the echoed frames command, so part 0 holds the first dump and
		// part 1 the dump after one frame.
		string[] output = (await Example("dump\nframes 1\ndump\nquit\n", Scenes.WorkspaceScene)).Split("> frames 1");
		Assert.DoesNotContain("Version Check", output[0]); // the start scene loads after the frame
		Assert.Contains("Version Check", output[1]);
		Assert.DoesNotContain("Workspace UI", output[1]);
		Assert.DoesNotContain("Main Camera", output[1]);
	}
}
