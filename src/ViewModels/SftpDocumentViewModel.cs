/*
 * Drives an SFTP tab that pairs a local file pane with a remote pane over one SSH session. The
 * constructor wires each pane's transfer command to queue the selected entries into the shared
 * FileTransferViewModel, toward the other pane's current folder. It also makes a double-click on a
 * remote file download a temporary copy, and loads this session's bookmarks. Finished transfers
 * and path changes feed back into the remote listing and any open sync view. Dialogs and viewers
 * arrive as optional delegate properties; when one is null, its action does nothing. OnClosed
 * unhooks events and disposes the watchers, the SFTP client and, when owned, the session.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using ReactiveUI;
using ReactiveUI.Primitives;
using Renci.SshNet;
using VelaShell.Core.Data;
using VelaShell.Core.DirectorySync;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.Services.Sftp;

namespace VelaShell.ViewModels;

/// <summary>An SFTP tab: this computer on the left, the server on the right; transfers, remote editing, compare, sync and bookmarks.</summary>
public sealed class SftpDocumentViewModel : SftpDocumentBase
{
    /// <summary>
    /// When true, this tab disposes the session on close; when false, the session stays open.
    /// </summary>
    private readonly bool _ownsSession;
    private readonly AppSettings _settings;
    private readonly JsonBookmarkStore _bookmarks;
    private readonly StatusBarViewModel _statusBar;
    /// <summary>
    /// There is one watcher per copy opened with auto-upload on. Each watches a single file in its
    /// own temp folder, and OnClosed later deletes that folder.
    /// </summary>
    private readonly List<FileSystemWatcher> _watchers = [];
    /// <summary>
    /// The sync view model is created the first time the sync command runs and then reused, so
    /// later path changes can be pushed into it.
    /// </summary>
    private DirectorySyncViewModel? _sync;

    public SftpDocumentViewModel(SshSession session, SftpClient sftp, bool ownsSession, AppSettings settings, FileTransferViewModel transfers,
        JsonBookmarkStore bookmarks, StatusBarViewModel statusBar) : base(session)
    {
        (_ownsSession, _settings, Transfers, _bookmarks, _statusBar) = (ownsSession, settings, transfers, bookmarks, statusBar);
        Title = "SFTP · " + session.Profile.DisplayName;
        LocalPane = new LocalFilePaneViewModel(settings);
        RemotePane = new SftpPaneViewModel(new SftpFileSystem(sftp, session.Client, session.Profile.DisplayName), settings);
        LocalPane.TransferCommand = ReactiveCommand.CreateFromTask(UploadAsync);
        RemotePane.TransferCommand = ReactiveCommand.CreateFromTask(DownloadAsync);
        RemotePane.OpenFile = OpenRemoteFileAsync;
        CompareDirectoriesCommand = ReactiveCommand.CreateFromTask(CompareAsync);
        // When ShowSyncWindow is null, the view model is still created but the command finishes at
        // once.
        OpenSyncCommand = ReactiveCommand.CreateFromTask(() => ShowSyncWindow?.Invoke(
            _sync ??= new DirectorySyncViewModel(LocalPane.Files, LocalPane.CurrentPath, RemotePane.Files, RemotePane.CurrentPath, _statusBar)) ?? Task.CompletedTask);
        AddBookmarkCommand = ReactiveCommand.CreateFromTask(AddBookmarkAsync);
        foreach (var bookmark in bookmarks.GetAll(session.Profile.Id))
            Bookmarks.Add(new DirectoryBookmarkViewModel(bookmark));
        Bookmarks.CollectionChanged += (_, _) => this.RaisePropertyChanged(nameof(HasBookmarks));
        // This handler is removed in OnClosed, because the transfer view model comes from outside
        // the tab.
        Transfers.Finished += RefreshAfterUpload;
        LocalPane.PropertyChanged += (_, e) => FollowPaths(e.PropertyName);
        RemotePane.PropertyChanged += (_, e) => FollowPaths(e.PropertyName);
    }

    public FileTransferViewModel Transfers { get; }
    public LocalFilePaneViewModel LocalPane { get; }
    public SftpPaneViewModel RemotePane { get; }
    public string? SyncSummary { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public string? SyncError { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public ReactiveCommand<RxVoid, RxVoid> CompareDirectoriesCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> OpenSyncCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> AddBookmarkCommand { get; }

    public ObservableCollection<DirectoryBookmarkViewModel> Bookmarks { get; } = [];
    public bool HasBookmarks => Bookmarks.Count > 0;
    public DirectoryBookmarkViewModel? SelectedBookmark { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public Func<DirectorySyncViewModel, Task>? ShowSyncWindow { get; set; }
    public Func<RemoteDirectoryBookmark, Task<RemoteDirectoryBookmark?>>? EditBookmarkDialog { get; set; }
    public Func<Task>? ShowBookmarkManager { get; set; }
    public Func<string, Task<bool>>? ConfirmBookmarkDelete { get; set; }

    /// <summary>Opens a downloaded copy with the system's app for it.</summary>
    public Func<string, Task>? OpenWithSystem { get; set; }

    /// <summary>Shows a downloaded copy in the built-in viewer.</summary>
    public Func<string, Task>? ShowViewer { get; set; }

    public Task LoadAsync() => Task.WhenAll(LocalPane.NavigateAsync(LocalPane.CurrentPath), RemotePane.NavigateAsync(RemotePane.CurrentPath));

    private async Task UploadAsync()
    {
        // ToList snapshots the selection before queuing, so a selection change during the awaits
        // does not alter what is sent. The remote folder is listed again once every enqueue has
        // returned.
        await Task.WhenAll(LocalPane.SelectedEntries.ToList().Select(e => Transfers.EnqueueAsync(LocalPane.Files, e, RemotePane.Files, RemotePane.CurrentPath, askConflict: AskConflict)));
        await RemotePane.NavigateAsync(RemotePane.CurrentPath);
    }

    private async Task DownloadAsync()
    {
        await Task.WhenAll(RemotePane.SelectedEntries.ToList().Select(e => Transfers.EnqueueAsync(RemotePane.Files, e, LocalPane.Files, LocalPane.CurrentPath, askConflict: AskConflict)));
        await LocalPane.NavigateAsync(LocalPane.CurrentPath);
    }

    /// <summary>
    /// Double-click on a remote file: a downloaded copy opens as the Transfer page says (system app, built-in view, editor);
    /// with auto-upload on, each save of the copy goes back to the server.
    /// </summary>
    public async Task<string> OpenRemoteFileAsync(FileEntry entry)
    {
        // A new GUID folder for each open keeps two files with the same name, or two opens of one
        // file, from sharing a path.
        var directory = Path.Combine(Path.GetTempPath(), "VelaShell-edit", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        var copy = Path.Combine(directory, entry.Name);
        await Transfers.EnqueueAsync(RemotePane.Files, entry, LocalFileSystem.Instance, directory);
        if (_settings.AutoUploadOnEdit)
            Watch(copy, RemotePane.Files.Parent(entry.FullPath) ?? "/");
        switch (_settings.DoubleClickAction)
        {
            // Editor applies only when an editor path is set; otherwise the switch falls to the
            // default case and the system app opens the file.
            case DoubleClickAction.Editor when _settings.RemoteEditorPath.Length > 0:
                // The copy's path is passed as one argument, with shell execution off. Only the
                // Process handle is disposed, so the editor keeps running.
                Process.Start(new ProcessStartInfo(_settings.RemoteEditorPath, [copy]) { UseShellExecute = false })?.Dispose();
                break;
            case DoubleClickAction.BuiltIn:
                await (ShowViewer?.Invoke(copy) ?? Task.CompletedTask);
                break;
            default:
                await (OpenWithSystem?.Invoke(copy) ?? Task.CompletedTask);
                break;
        }
        return copy;
    }

    private void Watch(string copy, string remoteDirectory)
    {
        var watcher = new FileSystemWatcher(Path.GetDirectoryName(copy)!, Path.GetFileName(copy))
        {
            NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
        };
        // The flag is 1 while a debounce is waiting and 0 otherwise; all events of this watcher
        // share it.
        var pending = 0;
        async void Changed(object? sender, FileSystemEventArgs e)
        {
            // Events that arrive while one is pending are dropped. One save can raise several
            // events, and the 500 ms wait collapses them into one upload.
            if (Interlocked.Exchange(ref pending, 1) == 1)
                return;
            await Task.Delay(500);
            pending = 0;
            // If the copy no longer exists at that moment, nothing is uploaded.
            if (LocalFileSystem.Instance.Find(copy) is { } edited)
                FireAndForget.Run(async () =>
                {
                    // Overwrite is forced, so the edited copy replaces the server's file; the
                    // remote listing then reloads.
                    await Transfers.EnqueueAsync(LocalFileSystem.Instance, edited, RemotePane.Files, remoteDirectory, overwrite: true);
                    await RemotePane.NavigateAsync(RemotePane.CurrentPath);
                }, nameof(Watch));
        }
        watcher.Changed += Changed;
        watcher.Created += Changed;
        // A rename into the watched file name also counts as an edit, as it does for editors that
        // save through a temporary file.
        watcher.Renamed += (s, e) => Changed(s, e);
        watcher.EnableRaisingEvents = true;
        _watchers.Add(watcher);
    }

    private async Task CompareAsync()
    {
        try
        {
            // Compares the two folders the panes show; the summary counts equal, differing,
            // local-only and remote-only entries.
            var result = await DirectorySyncEngine.CompareAsync(LocalPane.Files, LocalPane.CurrentPath, RemotePane.Files, RemotePane.CurrentPath);
            (SyncSummary, SyncError) = (Strings.Format("Sync_CompareSummary", result.Same, result.Different.Count, result.OnlyLeft.Count, result.OnlyRight.Count), null);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Renci.SshNet.Common.SshException)
        {
            (SyncSummary, SyncError) = (null, ex.Message);
        }
    }

    /// <summary>A finished upload into the folder the remote pane shows, retried or not, shows there.</summary>
    private void RefreshAfterUpload(TransferItemViewModel item)
    {
        // Only a completed transfer into this remote file system, whose target's parent is the
        // shown folder, triggers a refresh. Uploads to other folders, and unfinished transfers,
        // leave the listing alone.
        if (item is { State: TransferState.Done } && item.To == RemotePane.Files && RemotePane.Files.Parent(item.TargetPath) == RemotePane.CurrentPath)
            FireAndForget.Run(() => RemotePane.NavigateAsync(RemotePane.CurrentPath), nameof(RefreshAfterUpload));
    }

    private void FollowPaths(string? property)
    {
        // Sync paths follow the panes only while no sync run is in progress, so a run keeps the
        // folders it started with. Before sync is first opened, there is nothing to update.
        if (property == nameof(FileListViewModel.CurrentPath) && _sync is { IsRunning: false } sync)
            (sync.LocalPath, sync.RemotePath) = (LocalPane.CurrentPath, RemotePane.CurrentPath);
    }

    public async Task AddBookmarkAsync()
    {
        // The default name is the last remote folder segment: '/home/me/' trims to '/home/me' and
        // gives 'me', while '/' trims to empty and falls back to '/'.
        var initial = new RemoteDirectoryBookmark
        {
            Name = Path.GetFileName(RemotePane.CurrentPath.TrimEnd('/')) is { Length: > 0 } name ? name : "/",
            LocalPath = LocalPane.CurrentPath,
            RemotePath = RemotePane.CurrentPath
        };
        // With no dialog set, or a cancelled one, nothing is added.
        if (EditBookmarkDialog is null || await EditBookmarkDialog(initial) is not { } added)
            return;
        // The Id and session are set after editing, whatever the dialog returned.
        added.Id = Guid.NewGuid();
        added.SessionId = Session.Profile.Id;
        Bookmarks.Add(new DirectoryBookmarkViewModel(added));
        SaveBookmarks();
    }

    /// <summary>Moves both panes to the bookmark's folders.</summary>
    public Task ApplyBookmarkAsync(DirectoryBookmarkViewModel bookmark) =>
        Task.WhenAll(LocalPane.NavigateAsync(bookmark.LocalPath), RemotePane.NavigateAsync(bookmark.RemotePath));

    public Task NavigateToBookmarkAsync(DirectoryBookmarkViewModel bookmark) => ApplyBookmarkAsync(bookmark);

    public async Task EditBookmarkAsync(DirectoryBookmarkViewModel bookmark)
    {
        if (EditBookmarkDialog is null || await EditBookmarkDialog(bookmark.Snapshot) is not { } edited)
            return;
        // The edited values are tied to this session before they replace the bookmark's own.
        edited.SessionId = Session.Profile.Id;
        bookmark.Update(edited);
        SaveBookmarks();
    }

    public async Task DeleteBookmarkAsync(DirectoryBookmarkViewModel bookmark)
    {
        // With no confirm delegate set, nothing is deleted.
        if (ConfirmBookmarkDelete is null || !await ConfirmBookmarkDelete(bookmark.Name))
            return;
        Bookmarks.Remove(bookmark);
        SaveBookmarks();
    }

    /// <summary>
    /// Writes every bookmark in the collection for this session, so the store holds the current
    /// list after each add, edit or delete.
    /// </summary>
    private void SaveBookmarks() => _bookmarks.Save(Session.Profile.Id, Bookmarks.Select(b => b.Snapshot));

    public override void OnClosed()
    {
        base.OnClosed();
        Transfers.Finished -= RefreshAfterUpload;
        LocalPane.Detach();
        RemotePane.Detach();
        // Watchers are disposed before their folders are deleted below, so the deletions trigger
        // no upload.
        _watchers.ForEach(w => w.Dispose());
        // The SFTP client is disposed on every close, even when the SSH session is not owned.
        RemotePane.Remote.Client.Dispose();
        if (_ownsSession)
            Session.Dispose();
        if (_settings.AutoCleanTempFiles)
            foreach (var watcher in _watchers)
                try
                {
                    // Each watched temp folder is removed together with its copy; an IOException
                    // leaves that folder behind and moves on to the next.
                    Directory.Delete(watcher.Path, recursive: true);
                }
                catch (IOException)
                {
                }
    }
}
