/*
 * Tests the single SFTP tab: uploads and downloads, the file-exists policies, cancel and resume
 * with a bandwidth limit, the built-in viewer's save-back, path editing, tiles, hidden files,
 * transfer logging, fast delete, the tile panel and opening the file browser automatically. It
 * also provides the helpers that SftpSyncTests uses: Open connects an SFTP tab, Folders gives both
 * panes fresh folders, Select sets a pane's selection, and Run executes a pane command and blocks
 * until it ends. Settings is the shared settings object from the service, so each test that
 * changes it puts it back in a finally block to keep later tests unaffected.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Models;
using VelaShell.Services;
using VelaShell.Services.Sftp;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class SftpTests
{
    /// <summary>
    /// Waits until the connecting placeholder either reports an error or leaves the documents. The
    /// error check uses StatusDetail as its failure message. The last SftpDocumentViewModel in the
    /// list is the tab that was just opened.
    /// </summary>
    internal static SftpDocumentViewModel Open(MainWindow window)
    {
        var connecting = window.ViewModel().OpenSftp(Loopback.Profile());
        Loopback.WaitUntil(() => connecting.HasError || !window.ViewModel().Workspace.Documents.Contains(connecting));
        Assert.False(connecting.HasError, connecting.StatusDetail);
        return window.ViewModel().Workspace.Documents.OfType<SftpDocumentViewModel>().Last();
    }

    /// <summary>A fresh local folder and a fresh remote folder, with both panes in them.</summary>
    internal static (string Local, string Remote) Folders(SftpDocumentViewModel sftp)
    {
        // The local folder is a new temporary folder, and the remote folder uses a GUID in the N
        // format under the user's home, so tests never share folders.
        var local = Directory.CreateTempSubdirectory("velashell-local-").FullName;
        var remote = $"/home/{Loopback.User}/t-{Guid.NewGuid():N}";
        // The remote folder is created before the pane navigates into it.
        sftp.RemotePane.Files.CreateDirectory(remote);
        Loopback.Await(sftp.LocalPane.NavigateAsync(local));
        Loopback.Await(sftp.RemotePane.NavigateAsync(remote));
        return (local, remote);
    }

    /// <summary>
    /// Clears the selection and then adds each entry whose name is listed. Names with no matching
    /// entry are simply ignored.
    /// </summary>
    internal static void Select(FileListViewModel pane, params string[] names)
    {
        pane.SelectedEntries.Clear();
        foreach (var entry in pane.Entries.Where(e => names.Contains(e.Name)))
            pane.SelectedEntries.Add(entry);
    }

    /// <summary>
    /// Runs the command on a thread-pool task and blocks through Loopback.Await until it completes.
    /// A null command throws inside that task, and the exception surfaces through the await.
    /// </summary>
    internal static void Run(ReactiveUI.ReactiveCommand<RxVoid, RxVoid>? command) =>
        Loopback.Await(Task.Run(async () => await command!.Execute().ToTask()));

    [AvaloniaFact]
    public void Files_and_a_folder_upload_and_one_downloads_back_with_the_same_bytes_and_time()
    {
        var window = Loopback.MainWindow();
        var sftp = Open(window);
        var (local, remote) = Folders(sftp);
        for (var i = 0; i < 3; i++)
            File.WriteAllBytes(Path.Combine(local, $"file{i}.bin"), Enumerable.Range(0, 5000 * (i + 1)).Select(b => (byte)(b * 7 + i)).ToArray());
        Directory.CreateDirectory(Path.Combine(local, "folder", "inner"));
        File.WriteAllText(Path.Combine(local, "folder", "inner", "deep.txt"), "deep");
        // A fixed time is set on file0 so the test can check that it survives the round trip.
        File.SetLastWriteTimeUtc(Path.Combine(local, "file0.bin"), new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
        // The pane navigates again so that it lists the files just created.
        Loopback.Await(sftp.LocalPane.NavigateAsync(local));

        Select(sftp.LocalPane, "file0.bin", "file1.bin", "file2.bin", "folder");
        Run(sftp.LocalPane.TransferCommand);
        Assert.Equal(["file0.bin", "file1.bin", "file2.bin", "folder"], sftp.RemotePane.Entries.Select(e => e.Name).Order());
        // The nested file shows that the folder upload recursed into folder/inner.
        Assert.Equal("deep.txt", Assert.Single(Loopback.Await(sftp.RemotePane.Files.ListAsync(remote + "/folder/inner"))).Name);

        // The download goes to a separate empty folder, so it cannot collide with the original
        // file0.bin.
        var back = Directory.CreateTempSubdirectory("velashell-back-").FullName;
        Loopback.Await(sftp.LocalPane.NavigateAsync(back));
        Select(sftp.RemotePane, "file0.bin");
        Run(sftp.RemotePane.TransferCommand);
        // Both the bytes and the modification time must come back unchanged after upload and
        // download.
        Assert.Equal(File.ReadAllBytes(Path.Combine(local, "file0.bin")), File.ReadAllBytes(Path.Combine(back, "file0.bin")));
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(back, "file0.bin")));
    }

    private static AppSettings Settings => Loopback.Service<ISettingsService>().Settings;

    [AvaloniaFact]
    public void A_file_that_exists_is_skipped_overwritten_renamed_or_asked_about_as_the_transfer_page_says()
    {
        var window = Loopback.MainWindow();
        var sftp = Open(window);
        var (local, remote) = Folders(sftp);
        // Writes a.txt locally, navigates again to refresh the listing, uploads it, and returns
        // the remote file's content.
        string Upload(string text)
        {
            File.WriteAllText(Path.Combine(local, "a.txt"), text);
            Loopback.Await(sftp.LocalPane.NavigateAsync(local));
            Select(sftp.LocalPane, "a.txt");
            Run(sftp.LocalPane.TransferCommand);
            using var read = new StreamReader(sftp.RemotePane.Files.OpenRead(remote + "/a.txt"));
            return read.ReadToEnd();
        }
        try
        {
            // The steps run in order. The first upload creates the file. Skip keeps "one".
            // Overwrite replaces it with "two". Rename keeps the file and adds "a (1).txt" beside
            // it.
            Assert.Equal("one", Upload("one"));
            Settings.FileExistsAction = FileExistsAction.Skip;
            Assert.Equal("one", Upload("two"));
            Settings.FileExistsAction = FileExistsAction.Overwrite;
            Assert.Equal("two", Upload("two"));
            Settings.FileExistsAction = FileExistsAction.Rename;
            Upload("three");
            Assert.Contains("a (1).txt", sftp.RemotePane.Entries.Select(e => e.Name));

            Settings.FileExistsAction = FileExistsAction.Ask;
            File.WriteAllText(Path.Combine(local, "a.txt"), "four");
            Select(sftp.LocalPane, "a.txt");
            // With Ask, the upload waits for the prompt that names a.txt. The primary answer
            // overwrites the file, so "four" reaches the server.
            var upload = Task.Run(async () => await sftp.LocalPane.TransferCommand!.Execute().ToTask());
            Loopback.Press(Loopback.Message(window, "a.txt"), primary: true);
            Loopback.Await(upload);
            using var read = new StreamReader(sftp.RemotePane.Files.OpenRead(remote + "/a.txt"));
            Assert.Equal("four", read.ReadToEnd());
        }
        finally
        {
            // Ask is restored even when an assertion fails, so later tests start from it.
            Settings.FileExistsAction = FileExistsAction.Ask;
        }
    }

    [AvaloniaFact]
    public void A_cancelled_upload_resumes_on_retry_and_the_bandwidth_limit_sets_its_pace()
    {
        var window = Loopback.MainWindow();
        var sftp = Open(window);
        var (local, remote) = Folders(sftp);
        // 2 MiB is 2,097,152 bytes. The fixed seed 7 makes the random content the same on every
        // run.
        var bytes = new byte[2 * 1024 * 1024];
        new Random(7).NextBytes(bytes);
        File.WriteAllBytes(Path.Combine(local, "big.bin"), bytes);
        Loopback.Await(sftp.LocalPane.NavigateAsync(local));
        var entry = sftp.LocalPane.Entries.Single();
        (Settings.BandwidthLimitEnabled, Settings.UploadLimitMBps) = (true, 1);
        try
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var upload = sftp.Transfers.EnqueueAsync(LocalFileSystem.Instance, entry, sftp.RemotePane.Files, remote);
            // The test waits for the transfer to be active and then past 25% before cancelling, so
            // a partial remote file exists.
            Loopback.WaitUntil(() => sftp.Transfers.Transfers.Any(t => t.FileName == "big.bin" && t.IsActive));
            var item = sftp.Transfers.Transfers.Last(t => t.FileName == "big.bin");
            Loopback.WaitUntil(() => item.Progress > 25);
            sftp.Transfers.CancelAllCommand.Execute().Subscribe();
            Loopback.Await(upload);
            Assert.Equal(TransferState.Cancelled, item.State);
            var partial = sftp.RemotePane.Files.Find(remote + "/big.bin")!.Size;
            // The partial file must be strictly between empty and complete, which shows the cancel
            // stopped a transfer midway.
            Assert.InRange(partial, 1, bytes.Length - 1);

            // Retrying by the item's id must finish the file, and its bytes must equal the
            // original in full.
            sftp.Transfers.RetryCommand.Execute(item.Id).Subscribe();
            Loopback.WaitUntil(() => item.State == TransferState.Done);
            Loopback.WaitUntil(() => sftp.RemotePane.Entries.Any(e => e.Name == "big.bin" && e.Size == bytes.Length));
            // At 1 MB/s, about 2 MiB needs roughly 2 seconds in total even across the cancel and
            // resume, so anything over 1.6 seconds shows the limit was applied.
            Assert.True(clock.Elapsed > TimeSpan.FromSeconds(1.6), clock.Elapsed.ToString());
            using (var read = sftp.RemotePane.Files.OpenRead(remote + "/big.bin"))
            using (var copy = new MemoryStream())
            {
                read.CopyTo(copy);
                Assert.Equal(bytes, copy.ToArray());
            }

            Settings.BandwidthLimitEnabled = false;
            clock.Restart();
            // overwrite: true bypasses the file-exists policy for the existing big.bin. Without
            // the limit, the whole upload must finish in under 1.5 seconds.
            Loopback.Await(sftp.Transfers.EnqueueAsync(LocalFileSystem.Instance, entry, sftp.RemotePane.Files, remote, overwrite: true));
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(1.5), clock.Elapsed.ToString());
        }
        finally
        {
            Settings.BandwidthLimitEnabled = false;
        }
    }

    [AvaloniaFact]
    public void A_remote_file_opens_in_the_built_in_view_and_its_saved_copy_goes_back_to_the_server()
    {
        var window = Loopback.MainWindow();
        var sftp = Open(window);
        var (_, remote) = Folders(sftp);
        using (var write = new StreamWriter(sftp.RemotePane.Files.OpenWrite(remote + "/notes.txt", append: false)))
            write.Write("before");
        Loopback.Await(sftp.RemotePane.NavigateAsync(remote));
        (Settings.DoubleClickAction, Settings.AutoUploadOnEdit) = (DoubleClickAction.BuiltIn, true);
        try
        {
            Loopback.Await(sftp.RemotePane.OpenFile!(sftp.RemotePane.Entries.Single()));
            // The viewer window is found by its title, which is the file name.
            var viewer = window.OwnedWindows.Single(w => w.Title == "notes.txt");
            var text = viewer.GetVisualDescendants().OfType<TextBox>().Single(t => t.Name == "ViewerText");
            Assert.Equal("before", text.Text);
            text.Text = "after";
            Loopback.Click(viewer, "Save");
            // The remote file is polled because the upload after Save happens asynchronously.
            Loopback.WaitUntil(() =>
            {
                using var read = new StreamReader(sftp.RemotePane.Files.OpenRead(remote + "/notes.txt"));
                return read.ReadToEnd() == "after";
            });
            viewer.Close();
        }
        finally
        {
            Settings.DoubleClickAction = DoubleClickAction.System;
        }
    }

    [AvaloniaFact]
    public void The_path_bar_tiles_hidden_files_fast_delete_the_log_and_the_notification_follow_their_settings()
    {
        var window = Loopback.MainWindow();
        var sftp = Open(window);
        var (local, remote) = Folders(sftp);
        Directory.CreateDirectory(Path.Combine(local, "sub"));
        File.WriteAllText(Path.Combine(local, ".hidden"), "h");
        File.WriteAllText(Path.Combine(local, "sub", "x.txt"), "x");
        var pane = sftp.LocalPane;
        // A valid path commits the edit, ends edit mode and lists the folder's only file.
        pane.BeginPathEdit();
        pane.PathEditText = Path.Combine(local, "sub");
        pane.CommitPathEditCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => !pane.IsPathEditing);
        Assert.Equal("x.txt", Assert.Single(pane.Entries).Name);
        pane.BeginPathEdit();
        pane.PathEditText = "/no/such/folder";
        pane.CommitPathEditCommand.Execute().Subscribe();
        // An invalid path sets Error and keeps the bar in edit mode until CancelPathEdit.
        Loopback.WaitUntil(() => pane.Error is not null);
        Assert.True(pane.IsPathEditing);
        pane.CancelPathEdit();

        Loopback.Await(pane.NavigateAsync(local));
        // With ShowHiddenFiles off, the dot file is left out of the listing.
        Assert.DoesNotContain(".hidden", pane.Entries.Select(e => e.Name));
        var browser = window.GetVisualDescendants().OfType<FileBrowserView>().Single(v => v.DataContext == pane);
        browser.FindControl<ToggleButton>("TilesButton")!.IsChecked = true;
        // A layout pass is needed so that Bounds is measured; a width above 0 shows the "sub" tile
        // was actually laid out.
        window.UpdateLayout();
        Assert.Contains(browser.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "sub" && t.Bounds.Width > 0);
        pane.IsTileView = false;
        Settings.ShowHiddenFiles = true;
        // Turning the setting on refreshes the listing without navigating again.
        Loopback.WaitUntil(() => pane.Entries.Any(e => e.Name == ".hidden"));
        Settings.ShowHiddenFiles = false;

        var logs = Path.Combine(TestApp.ConfigHome, "transfer-logs");
        (Settings.TransferLoggingEnabled, Settings.TransferLogDirectory, Settings.FastRecursiveDelete) = (true, logs, true);
        try
        {
            // Notifications are cleared first, so the check below can only match this transfer.
            window.ViewModel().Notifications.ClearAllCommand.Execute().Subscribe();
            Select(pane, "sub");
            Run(pane.TransferCommand);
            // Exactly one log file must exist, and it must name the nested file's remote path.
            Assert.Contains(remote + "/sub/x.txt", File.ReadAllText(Directory.GetFiles(logs).Single()));
            Assert.Contains(window.ViewModel().Notifications.Items, n => n.Title.Contains("x.txt"));

            // Deletes everything in the remote folder, including the uploaded folder. Error serves
            // as the failure message.
            Loopback.Await(sftp.RemotePane.DeleteAsync(sftp.RemotePane.Entries.ToList()));
            Assert.True(sftp.RemotePane.Entries.Count == 0, sftp.RemotePane.Error);
        }
        finally
        {
            (Settings.TransferLoggingEnabled, Settings.FastRecursiveDelete) = (false, false);
        }
    }

    [AvaloniaFact]
    public void The_file_list_panel_shows_items_that_are_their_own_containers_again_after_a_move()
    {
        // The items are ListBoxItem objects themselves, so the ListBox uses each item as its own
        // container.
        var items = new System.Collections.ObjectModel.ObservableCollection<ListBoxItem> { new() { Content = "a" }, new() { Content = "b" } };
        var list = new ListBox { ItemsSource = items, ItemsPanel = new Avalonia.Controls.Templates.FuncTemplate<Panel?>(() => new VirtualizingTilePanel()) };
        new Window { Content = list, Width = 300, Height = 200 }.Show();
        // Running queued jobs lets the first layout finish before the move.
        Dispatcher.UIThread.RunJobs();
        items.Move(0, 1);
        list.UpdateLayout();
        // After the move and a layout pass, both items must again be visual children of the tile
        // panel.
        Assert.All(items, item => Assert.Same(list.ItemsPanelRoot, item.GetVisualParent()));
    }

    [AvaloniaFact]
    public void With_the_file_browser_option_a_connect_opens_the_sftp_tab_beside_the_terminal()
    {
        var window = Loopback.MainWindow();
        // With this option on, connecting a terminal must also open an SFTP tab on the same
        // session, and that tab becomes the active document.
        Settings.TerminalBehavior.AutoOpenFileBrowser = true;
        try
        {
            var terminal = Loopback.Connect(window, Loopback.Profile());
            Loopback.WaitUntil(() => window.ViewModel().Workspace.Documents.OfType<SftpDocumentViewModel>().Any());
            var sftp = window.ViewModel().Workspace.Documents.OfType<SftpDocumentViewModel>().Single();
            Assert.Same(terminal.Session, sftp.Session);
            // Either entries or a current path counts as a sign that the remote pane has loaded.
            Loopback.WaitUntil(() => sftp.RemotePane.Entries.Count > 0 || sftp.RemotePane.CurrentPath.Length > 0);
            Assert.Equal(sftp, window.ViewModel().Workspace.ActiveDocument);
        }
        finally
        {
            Settings.TerminalBehavior.AutoOpenFileBrowser = false;
        }
    }
}
