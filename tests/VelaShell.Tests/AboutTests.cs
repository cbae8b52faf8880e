/*
 * Headless UI tests for the About settings page and the self-updater. Publish puts files on a
 * local update feed through a Python helper script, Install builds a throwaway install folder, and
 * Updater points the settings and the shared UpdateService at both. Each command is run through
 * Run, which waits for the view model to accept a new check before the test asserts. The update
 * tests walk one install through several steps in order: up to date, a newer version applied and
 * launched, a corrupted release refused, and a half-done update repaired from its journal.
 */
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Update;
using VelaShell.ViewModels;
using VelaShell.Views.Settings;

namespace VelaShell.Tests;

public class AboutTests
{
    /// <summary>
    /// The feed folder comes from the environment when set. Publish writes into it, and the
    /// checksum test also edits a published file there directly.
    /// </summary>
    private static readonly string FeedDir = Environment.GetEnvironmentVariable("VELASHELL_FEED_DIR") ?? "/tmp/velashell-feed";

    /// <summary>Publishes the files as <paramref name="version"/> on the update feed stand-in.</summary>
    private static void Publish(string version, params string[] files)
    {
        var root = AppContext.BaseDirectory;
        // Walks up from the test output folder, one parent at a time, until it reaches the folder
        // that holds the stubs directory with the feed script.
        while (!Directory.Exists(Path.Combine(root, "stubs")))
            root = Path.GetDirectoryName(root)!;
        // Runs the script as "publish <feed dir> <version> <files...>". The collection spread
        // appends every file path as a separate argument.
        using var publish = Process.Start("python3", [Path.Combine(root, "stubs", "update_feed.py"), "publish", FeedDir, version, .. files])!;
        publish.WaitForExit();
        // A nonzero exit from the script fails the test straight away, so a broken feed can't pass
        // as an update-check result.
        Assert.Equal(0, publish.ExitCode);
    }

    private static string Install(params (string Name, string Text)[] files)
    {
        // Every call gets a new temporary folder, so no two installs or releases share files.
        var folder = Directory.CreateTempSubdirectory("velashell-install-").FullName;
        foreach (var (name, text) in files)
            File.WriteAllText(Path.Combine(folder, name), text);
        return folder;
    }

    private static (AboutViewModel About, UpdateService Updates) Updater(string installDirectory)
    {
        // The feed URL must be set before the services are resolved and the check runs, because
        // the check reads it from the shared settings.
        Loopback.Service<ISettingsService>().Settings.UpdateFeedUrl = "http://127.0.0.1:8790/manifest.json";
        var updates = Loopback.Service<UpdateService>();
        // The updater replaces files in the temporary install folder instead of the real
        // application folder.
        updates.InstallDirectory = installDirectory;
        return (Loopback.Service<AboutViewModel>(), updates);
    }

    private static void Run(ReactiveUI.ReactiveCommand<RxVoid, RxVoid> command, AboutViewModel about)
    {
        // Execute returns a cold observable, so the command only runs once Subscribe is called.
        // The test then waits until CanCheckForUpdates is true again, which it treats as the
        // command having finished.
        command.Execute().Subscribe();
        Loopback.WaitUntil(() => about.CanCheckForUpdates);
    }

    [AvaloniaFact]
    public void The_about_page_shows_the_runtime_the_ssh_library_the_dependencies_and_the_contributors()
    {
        var window = Loopback.MainWindow();
        var settings = window.OpenSettings("SetAbout_Title");
        // Flushes queued UI work so the page and its bindings exist before they are inspected.
        Dispatcher.UIThread.RunJobs();
        var page = Assert.IsType<AboutPage>(settings.Page);
        var about = (AboutViewModel)page.DataContext!;
        Assert.Equal(System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription, about.Framework);
        Assert.StartsWith("SSH.NET 2026.0.1", about.SshLibrary);
        Assert.Equal(AppPaths.ConfigDirectory, about.ConfigPath);
        // Link buttons keep their target URL in Tag, so the string tags are gathered as the list
        // of shown links.
        var links = page.GetVisualDescendants().OfType<Button>().Select(b => b.Tag).OfType<string>().ToList();
        Assert.Contains("https://github.com/sshnet/SSH.NET", links);
        Assert.Contains("https://github.com/example-owner", links);
        Assert.Contains(page.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "@example-owner");
        settings.Close();
    }

    [AvaloniaFact]
    public void A_newer_version_is_downloaded_checked_put_in_place_and_started_and_a_corrupted_one_is_refused()
    {
        Loopback.MainWindow();
        var install = Install(("data.txt", "old data"), ("VelaShell", "#!/bin/sh\n"));
        // Sets the owner, group and other permission bits so the placeholder launcher is
        // executable, as a real install would be.
        File.SetUnixFileMode(Path.Combine(install, "VelaShell"), (UnixFileMode)0b111_101_101);
        var (about, _) = Updater(install);
        // Publishes the running version itself, so the first check should report that the app is
        // up to date.
        Publish(UpdateService.CurrentVersion.ToString(3), Path.Combine(install, "data.txt"));
        Run(about.CheckForUpdatesCommand, about);
        Assert.Equal(Strings.Format("Update_UpToDate", UpdateService.CurrentVersion.ToString(3)), about.UpdateStatus);

        // The new launcher writes started.txt next to itself, which proves later that the updated
        // executable was actually started.
        var release = Install(("data.txt", "new data"), ("VelaShell", "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n"));
        Publish("99.0.0", Path.Combine(release, "data.txt"), Path.Combine(release, "VelaShell"));
        Run(about.CheckForUpdatesCommand, about);
        Assert.True(about.IsUpdateReady, about.UpdateStatus);
        // Keeps the old data file open, as a running app would. Read-write and delete sharing let
        // the updater replace it, and the open handle must still read "old data" afterwards. That
        // shows the file was swapped rather than overwritten in place.
        using (var loaded = new FileStream(Path.Combine(install, "data.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
        {
            Run(about.RestartToUpdateCommand, about);
            Assert.Equal("old data", new StreamReader(loaded).ReadToEnd());
        }
        Assert.Equal("new data", File.ReadAllText(Path.Combine(install, "data.txt")));
        Loopback.WaitUntil(() => File.Exists(Path.Combine(install, "started.txt")));

        File.WriteAllText(Path.Combine(release, "data.txt"), "newer");
        Publish("99.0.1", Path.Combine(release, "data.txt"));
        // Changes the feed's copy after publishing, so the download no longer matches what was
        // published. The check must then fail with a checksum error naming data.txt.
        File.WriteAllText(Path.Combine(FeedDir, "99.0.1", "data.txt"), "NEWER");
        Run(about.CheckForUpdatesCommand, about);
        Assert.False(about.IsUpdateReady);
        Assert.Equal(Strings.Format("Update_Failed", Strings.Format("Update_ChecksumError", "data.txt")), about.UpdateStatus);
        // The refused release leaves the installed file exactly as the earlier update left it.
        Assert.Equal("new data", File.ReadAllText(Path.Combine(install, "data.txt")));
    }

    [AvaloniaFact]
    public void Repair_puts_back_the_files_an_update_broken_half_way_replaced()
    {
        Loopback.MainWindow();
        var install = Install(("a.txt", "old a"));
        // A directory occupies the name b.txt, so replacing b.txt fails after a.txt has already
        // been swapped. This leaves a half-applied update behind.
        Directory.CreateDirectory(Path.Combine(install, "b.txt"));
        var (about, updates) = Updater(install);
        var release = Install(("a.txt", "new a"), ("b.txt", "new b"));
        Publish("99.0.2", Path.Combine(release, "a.txt"), Path.Combine(release, "b.txt"));
        Run(about.CheckForUpdatesCommand, about);
        Run(about.RestartToUpdateCommand, about);
        Assert.StartsWith(Strings.Format("Update_Failed", ""), about.UpdateStatus);
        Assert.Equal("new a", File.ReadAllText(Path.Combine(install, "a.txt")));
        // The failed apply keeps a journal, and repair needs that journal to put the old files
        // back.
        Assert.True(updates.HasJournal);

        // As in the update test, an open handle shows that repair swaps the file: the handle still
        // reads the replaced content "new a".
        using (var loaded = new FileStream(Path.Combine(install, "a.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
        {
            Run(about.RepairUpdateCommand, about);
            Assert.Equal("new a", new StreamReader(loaded).ReadToEnd());
        }
        Assert.Equal("old a", File.ReadAllText(Path.Combine(install, "a.txt")));
        // A successful repair removes the journal.
        Assert.False(updates.HasJournal);
    }
}
