/*
 * Drives the SFTP tab's bookmarks, folder comparison, directory sync dialog and dual SFTP tab
 * through the main window's view models. Each test opens a window, gets an SFTP document from
 * SftpTests.Open and a fresh local and remote folder pair from SftpTests.Folders, builds files on
 * both sides, then runs commands and waits on their results with Loopback.WaitUntil and
 * Loopback.Await. Remote files are written and read through the pane's IFileSystem with
 * WriteRemote and ReadRemote. A command that raises a dialog is started first and kept as a task,
 * the dialog is answered, and only then is the task awaited, because the command cannot finish
 * while its dialog is open.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Data;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Sftp;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class SftpSyncTests
{
    /// <summary>
    /// Replaces any existing content, since append is false. The using block disposes the writer
    /// before SetModified runs, so the data is flushed and closed first and the stored time is the
    /// one given rather than the time of the last write.
    /// </summary>
    private static void WriteRemote(IFileSystem files, string path, string text, DateTime? modified = null)
    {
        using (var write = new StreamWriter(files.OpenWrite(path, append: false)))
            write.Write(text);
        // With no time given, the file keeps whatever modification time the write left on it.
        if (modified is { } time)
            files.SetModified(path, time);
    }

    private static string ReadRemote(IFileSystem files, string path)
    {
        using var read = new StreamReader(files.OpenRead(path));
        return read.ReadToEnd();
    }

    [AvaloniaFact]
    public void Bookmarks_are_added_applied_from_the_menu_and_the_manager_deleted_after_a_confirmation_and_kept_per_session()
    {
        var window = Loopback.MainWindow();
        var sftp = SftpTests.Open(window);
        var (local, remote) = SftpTests.Folders(sftp);
        Directory.CreateDirectory(Path.Combine(local, "in"));
        sftp.RemotePane.Files.CreateDirectory(remote + "/in");

        void Add(string name)
        {
            // The task is started but not awaited yet, because it cannot finish until the name
            // dialog below is answered.
            var adding = sftp.AddBookmarkAsync();
            var dialog = Loopback.Message(window, Strings.Get("Bookmark_Name"));
            // The first TextBox in the dialog is taken as the name field.
            dialog.GetVisualDescendants().OfType<TextBox>().First().Text = name;
            Loopback.Press(dialog, primary: true);
            Loopback.Await(adding);
        }
        Add("top");
        // Both panes move into their "in" folders, so the second bookmark records the inner pair
        // and the first still records the two roots.
        Loopback.Await(sftp.LocalPane.NavigateAsync(Path.Combine(local, "in")));
        Loopback.Await(sftp.RemotePane.NavigateAsync(remote + "/in"));
        Add("inner");
        Assert.Equal(["top", "inner"], sftp.Bookmarks.Select(b => b.Name));

        // Applying the first bookmark must bring both panes back to the root folders.
        Loopback.Await(sftp.ApplyBookmarkAsync(sftp.Bookmarks[0]));
        Assert.Equal((local, remote), (sftp.LocalPane.CurrentPath, sftp.RemotePane.CurrentPath));

        Loopback.Await(sftp.ShowBookmarkManager!());
        var manager = window.OwnedWindows.OfType<DirectoryBookmarksWindow>().Single();
        var list = manager.FindControl<ListBox>("BookmarkList")!;
        list.SelectedItem = sftp.Bookmarks[1];
        // A double-tap on the list applies the selected bookmark. The wait checks both the remote
        // path and the manager's closing, since both happen asynchronously after the event.
        list.RaiseEvent(new TappedEventArgs(InputElement.DoubleTappedEvent, null!));
        Loopback.WaitUntil(() => sftp.RemotePane.CurrentPath == remote + "/in" && !window.OwnedWindows.Contains(manager));
        Assert.Equal(Path.Combine(local, "in"), sftp.LocalPane.CurrentPath);

        // Deletion waits for the confirmation that names the bookmark, so it is answered before
        // being awaited.
        var deleting = sftp.DeleteBookmarkAsync(sftp.Bookmarks[0]);
        Loopback.Press(Loopback.Message(window, Strings.Format("Bookmark_DeleteMessage", "top")), primary: true);
        Loopback.Await(deleting);
        // A new store reads the bookmarks file from disk, which shows that the deletion was saved
        // and that bookmarks are kept under the session profile's id.
        var kept = new JsonBookmarkStore(AppPaths.FileIn("bookmarks.json")).GetAll(sftp.Session.Profile.Id);
        Assert.Equal("inner", Assert.Single(kept).Name);

        Loopback.Await(sftp.ShowBookmarkManager!());
        // Closing the SFTP tab must also close the bookmark manager it opened.
        window.ViewModel().Workspace.RequestClose(sftp);
        Assert.Empty(window.OwnedWindows.OfType<DirectoryBookmarksWindow>());
    }

    [AvaloniaFact]
    public void Compare_finds_the_same_the_changed_and_the_one_sided_files()
    {
        var window = Loopback.MainWindow();
        var sftp = SftpTests.Open(window);
        var (local, remote) = SftpTests.Folders(sftp);
        // Every file on both sides gets this same UTC time, so the files that share a name differ
        // only in their content.
        var time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        foreach (var (name, text) in new[] { ("same.txt", "same"), ("changed.txt", "local version"), ("local-only.txt", "l") })
        {
            File.WriteAllText(Path.Combine(local, name), text);
            File.SetLastWriteTimeUtc(Path.Combine(local, name), time);
        }
        WriteRemote(sftp.RemotePane.Files, remote + "/same.txt", "same", time);
        WriteRemote(sftp.RemotePane.Files, remote + "/changed.txt", "remote", time);
        WriteRemote(sftp.RemotePane.Files, remote + "/remote-only.txt", "r", time);

        // Subscribe starts the command. The wait ends on either a summary or an error, so a
        // failing comparison stops the wait instead of running into its timeout.
        sftp.CompareDirectoriesCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => sftp.SyncSummary is not null || sftp.SyncError is not null);
        // Each category has exactly one file (same.txt, changed.txt, local-only.txt,
        // remote-only.txt), so every count in the summary is 1.
        Assert.Equal(Strings.Format("Sync_CompareSummary", 1, 1, 1, 1), sftp.SyncSummary);
    }

    [AvaloniaFact]
    public void The_sync_dialog_previews_and_syncs_local_to_remote_then_remote_to_local()
    {
        var window = Loopback.MainWindow();
        var sftp = SftpTests.Open(window);
        var (local, remote) = SftpTests.Folders(sftp);
        Directory.CreateDirectory(Path.Combine(local, "docs"));
        File.WriteAllText(Path.Combine(local, "docs", "a.md"), "a");
        File.WriteAllText(Path.Combine(local, "b.txt"), "b");

        sftp.OpenSyncCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => window.OwnedWindows.OfType<DirectorySyncWindow>().Any());
        var dialog = window.OwnedWindows.OfType<DirectorySyncWindow>().Single();
        var sync = (DirectorySyncViewModel)dialog.DataContext!;
        sync.PreviewCommand.Execute().Subscribe();
        // The preview finds three items to send: the docs folder, docs/a.md and b.txt.
        Loopback.WaitUntil(() => sync.Plan.Count == 3);
        sync.RunCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => sync.Result is not null);
        Assert.Equal((3, 0), (sync.Result!.Succeeded, sync.Result.Failed));
        Assert.Equal("a", ReadRemote(sftp.RemotePane.Files, remote + "/docs/a.md"));

        WriteRemote(sftp.RemotePane.Files, remote + "/from-server.txt", "s");
        (sync.DirectionIndex, sync.Settings.DeleteExtraneous) = (1, true);
        File.WriteAllText(Path.Combine(local, "extra.txt"), "x");
        sync.RunCommand.Execute().Subscribe();
        // The first run left Succeeded at 3, so waiting for 2 means the second run's result has
        // arrived: one download and one deletion. The IsRunning check makes sure that run has
        // fully ended.
        Loopback.WaitUntil(() => sync.Result!.Succeeded == 2 && !sync.IsRunning);
        Assert.Equal("s", File.ReadAllText(Path.Combine(local, "from-server.txt")));
        Assert.False(File.Exists(Path.Combine(local, "extra.txt")));
        window.ViewModel().Workspace.RequestClose(sftp);
        // Closing the SFTP tab also hides the sync dialog it owns.
        Assert.False(dialog.IsVisible);
    }

    [AvaloniaFact]
    public void A_dual_sftp_tab_copies_a_file_each_way_between_its_two_sides()
    {
        var window = Loopback.MainWindow();
        window.ViewModel().Sidebar.SelectedSessions.Clear();
        var connecting = window.ViewModel().OpenDualSftp(Loopback.Profile(), Loopback.Profile());
        // The connecting placeholder leaves the documents once the tab is ready, or it stays and
        // reports HasError.
        Loopback.WaitUntil(() => connecting.HasError || !window.ViewModel().Workspace.Documents.Contains(connecting));
        var dual = window.ViewModel().Workspace.Documents.OfType<DualSftpDocumentViewModel>().Single();
        // Folder names use fresh GUIDs in the N format, so repeated runs never reuse a folder.
        var (left, right) = ($"/home/{Loopback.User}/l-{Guid.NewGuid():N}", $"/home/{Loopback.User}/r-{Guid.NewGuid():N}");
        dual.LeftBrowser.Files.CreateDirectory(left);
        dual.RightBrowser.Files.CreateDirectory(right);
        WriteRemote(dual.LeftBrowser.Files, left + "/from-left.txt", "L");
        WriteRemote(dual.RightBrowser.Files, right + "/from-right.txt", "R");
        Loopback.Await(dual.LeftBrowser.NavigateAsync(left));
        Loopback.Await(dual.RightBrowser.NavigateAsync(right));

        SftpTests.Select(dual.LeftBrowser, "from-left.txt");
        SftpTests.Run(dual.CopyLeftToRightCommand);
        SftpTests.Select(dual.RightBrowser, "from-right.txt");
        SftpTests.Run(dual.CopyRightToLeftCommand);
        Assert.Equal("L", ReadRemote(dual.RightBrowser.Files, right + "/from-left.txt"));
        Assert.Equal("R", ReadRemote(dual.LeftBrowser.Files, left + "/from-right.txt"));
        // The names are sorted so the check does not depend on the order of the listing.
        Assert.Equal(["from-left.txt", "from-right.txt"], dual.RightBrowser.Entries.Select(e => e.Name).Order());

        // With Ask, copying from-left.txt again meets an existing file on the right and prompts.
        Loopback.Service<ISettingsService>().Settings.FileExistsAction = Core.Models.FileExistsAction.Ask;
        SftpTests.Select(dual.LeftBrowser, "from-left.txt");
        // The command runs on the thread pool so that the test can answer the prompt it raises.
        var again = Task.Run(async () => await dual.CopyLeftToRightCommand.Execute().ToTask());
        // Answering with the secondary button declines the overwrite, so nothing is copied and the
        // status reports 0 files copied to the right folder.
        Loopback.Press(Loopback.Message(window, "from-left.txt"), primary: false);
        Loopback.Await(again);
        Assert.Equal(Strings.Format("DualSftp_Copied", 0, right), dual.StatusText);
    }
}
