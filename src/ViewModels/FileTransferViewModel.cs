/*
 * Keeps a queue of file copies between file systems and runs them under a concurrency cap.
 * EnqueueAsync adds one item per file, walking folders recursively, and awaits each item's Ended
 * task. Start and Pump run on the UI thread: they put items into Waiting and move them to Running.
 * RunAsync does the copy on a thread-pool thread, then goes back to the UI thread to refresh
 * counts, notify and pump the next waiting item. Each item carries its own cancellation source,
 * conflict state and attempt count, so retries reuse the target path and can resume a partial
 * file.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.Services.Sftp;

namespace VelaShell.ViewModels;

/// <summary>
/// Done and Skipped count as done; Failed and Cancelled count as failed and can be retried; Waiting
/// and Running count as active.
/// </summary>
public enum TransferState
{
    Waiting,
    Running,
    Done,
    Skipped,
    Failed,
    Cancelled
}

/// <summary>One file of the transfer queue.</summary>
public sealed class TransferItemViewModel(FileEntry source, IFileSystem from, IFileSystem to, string targetPath) : ReactiveObject
{
    /// <summary>
    /// Start replaces this on every run, so an item that was cancelled can be retried with a fresh
    /// token.
    /// </summary>
    internal CancellationTokenSource Cancel = new();
    /// <summary>
    /// Completed after the first run's UI work; later retries leave it as it is, so the count
    /// EnqueueAsync returns reflects the first run. Continuations run asynchronously, so awaiting
    /// code does not run inside RunAsync's finally block.
    /// </summary>
    internal readonly TaskCompletionSource Ended = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Once true, the conflict check is skipped, so a retry writes to the same TargetPath the first
    /// run chose.
    /// </summary>
    internal bool ConflictResolved;
    internal Func<string, Task<FileExistsAction>>? AskConflict;
    /// <summary>
    /// Counts the runs started so far; resume is only considered from the second run on.
    /// </summary>
    internal int Attempts;

    public Guid Id { get; } = Guid.NewGuid();
    public FileEntry Source { get; } = source;
    public IFileSystem From { get; } = from;
    public IFileSystem To { get; } = to;
    public string TargetPath { get; internal set; } = targetPath;
    public string FileName => Source.Name;

    public TransferState State
    {
        get;
        internal set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            // The derived status flags have no setters, so they are raised here.
            foreach (var name in new[] { nameof(StatusText), nameof(IsDone), nameof(IsFailed), nameof(IsWaiting), nameof(CanRetry), nameof(IsActive) })
                this.RaisePropertyChanged(name);
        }
    }

    public double Progress
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value);
            this.RaisePropertyChanged(nameof(StatusText));
        }
    }

    public string DetailText { get; internal set => this.RaiseAndSetIfChanged(ref field, value); } = $"{from.Name} → {to.Name}";
    /// <summary>
    /// While running, this shows a rounded percentage, e.g. 41.6 becomes "42%"; otherwise it uses a
    /// resource key such as Transfer_Done.
    /// </summary>
    public string StatusText => State == TransferState.Running ? $"{Progress:0}%" : Strings.Get("Transfer_" + State);
    public bool IsDone => State is TransferState.Done or TransferState.Skipped;
    public bool IsFailed => State is TransferState.Failed or TransferState.Cancelled;
    public bool IsWaiting => State == TransferState.Waiting;
    public bool IsActive => State is TransferState.Waiting or TransferState.Running;
    public bool CanRetry => IsFailed;
}

/// <summary>
/// The transfer queue and its overlay: files copied between this computer and servers, as many at once as the Transfer
/// page allows, each following its settings (conflicts, resume, bandwidth, timestamps, flush, log, notification).
/// </summary>
public sealed class FileTransferViewModel : ReactiveObject
{
    private readonly AppSettings _settings;
    private readonly StatusBarViewModel _statusBar;
    private readonly ToastHostViewModel _toasts;
    private readonly NotificationPanelViewModel _notifications;

    public FileTransferViewModel(ISettingsService settings, StatusBarViewModel statusBar, ToastHostViewModel toasts, NotificationPanelViewModel notifications)
    {
        _settings = settings.Settings;
        (_statusBar, _toasts, _notifications) = (statusBar, toasts, notifications);
        // Only the tokens are cancelled; a running copy stops at its next awaited read or write
        // and ends as Cancelled.
        CancelAllCommand = ReactiveCommand.Create(() => { foreach (var item in Transfers.Where(t => t.IsActive).ToList()) item.Cancel.Cancel(); });
        // Removes finished items of any outcome and refreshes the summary.
        ClearCompletedCommand = ReactiveCommand.Create(() => { foreach (var item in Transfers.Where(t => !t.IsActive).ToList()) Transfers.Remove(item); Changed(); });
        CollapseCommand = ReactiveCommand.Create(() => { IsVisible = false; });
        // Retries only an item that still exists and ended Failed or Cancelled.
        RetryCommand = ReactiveCommand.Create<Guid>(id => { if (Transfers.FirstOrDefault(t => t.Id == id) is { CanRetry: true } item) Start(item); });
    }

    /// <summary>Raised on the UI thread when a transfer ends, done or not.</summary>
    public event Action<TransferItemViewModel>? Finished;

    public ObservableCollection<TransferItemViewModel> Transfers { get; } = [];
    public double OffsetX { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public double OffsetY { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool IsVisible { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool IsPointerOver { get; private set; }
    public int ActiveCount => Transfers.Count(t => t.IsActive);
    public bool HasActive => ActiveCount > 0;
    public bool HasSummary => Transfers.Count > 0;
    public string SummaryText => Strings.Format("Transfer_Summary", Transfers.Count(t => t.IsDone), Transfers.Count(t => t.IsFailed), Transfers.Count);
    public ReactiveCommand<RxVoid, RxVoid> CancelAllCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> ClearCompletedCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CollapseCommand { get; }
    public ReactiveCommand<Guid, RxVoid> RetryCommand { get; }

    public void SetPointerOver(bool value) => IsPointerOver = value;

    /// <summary>
    /// Queues a file, or a folder with everything in it, into <paramref name="targetDirectory"/>; ends when all of it has,
    /// with the number of files copied. <paramref name="askConflict"/>, from the tab that starts it, asks about a file that
    /// exists at the target when the Transfer page says to ask.
    /// </summary>
    public async Task<int> EnqueueAsync(IFileSystem from, FileEntry entry, IFileSystem to, string targetDirectory, bool overwrite = false,
        Func<string, Task<FileExistsAction>>? askConflict = null)
    {
        // The target keeps the source's name inside targetDirectory.
        var target = to.Combine(targetDirectory, entry.Name);
        if (!entry.IsDirectory)
        {
            var item = new TransferItemViewModel(entry, from, to, target) { ConflictResolved = overwrite, AskConflict = askConflict };
            // The queue is only modified on the UI thread.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                Transfers.Add(item);
                IsVisible = true;
                Start(item);
            });
            await item.Ended.Task;
            // Only Done counts as 1, so a skipped, failed or cancelled file adds 0.
            return item.State == TransferState.Done ? 1 : 0;
        }
        // Folders are not queued themselves. The target folder is created if it is missing, and
        // the children are queued concurrently with their counts summed; an empty folder yields 0
        // but still appears at the target.
        if (to.Find(target) is null)
            to.CreateDirectory(target);
        // Names that start with a dot are left out unless hidden files are shown.
        var children = (await from.ListAsync(entry.FullPath)).Where(c => _settings.ShowHiddenFiles || !c.Name.StartsWith('.'));
        // overwrite is not passed down, so conflicts inside a folder follow the settings.
        return (await Task.WhenAll(children.Select(child => EnqueueAsync(from, child, to, target, askConflict: askConflict)))).Sum();
    }

    private void Start(TransferItemViewModel item)
    {
        // A fresh source is needed because the previous one may already be cancelled.
        item.Cancel = new CancellationTokenSource();
        item.State = TransferState.Waiting;
        Changed();
        Pump();
    }

    /// <summary>Starts waiting transfers while fewer than the allowed number run; on the UI thread, which owns the queue.</summary>
    private void Pump()
    {
        foreach (var item in Transfers.Where(t => t.State == TransferState.Waiting).ToList())
        {
            // The cap is at least 1, so a setting of 0 still runs one transfer. Example: with a
            // cap of 2, one item running and three waiting, one item is started and the loop
            // stops.
            if (Transfers.Count(t => t.State == TransferState.Running) >= Math.Max(1, _settings.MaxConcurrentTransfers))
                break;
            // The item is marked Running before its task starts, so the count above includes it on
            // the next pass.
            item.State = TransferState.Running;
            _ = Task.Run(() => RunAsync(item));
        }
    }

    private async Task RunAsync(TransferItemViewModel item)
    {
        var activity = new BackgroundActivityItem(item.FileName) { Percent = 0 };
        // Shows the file in the status bar for as long as this run lasts.
        using var tracked = _statusBar.Track(activity);
        var token = item.Cancel.Token;
        try
        {
            if (!await ResolveConflictAsync(item))
            {
                // Returning here still runs the finally block, so skipped files are logged and the
                // queue moves on.
                item.State = TransferState.Skipped;
                return;
            }
            var existing = item.To.Find(item.TargetPath);
            // Attempts++ always runs and yields the old count, so the first run never resumes. On
            // a retry with resume on and a smaller file at the target, copying restarts at that
            // file's size: 40 MB of 100 MB already at the target gives an offset of 40 MB.
            var offset = item.Attempts++ > 0 && _settings.ResumeTransfers && existing is { IsDirectory: false } && existing.Size < item.Source.Size ? existing.Size : 0;
            await CopyAsync(item, offset, activity, token);
            // Timestamps and the flush are applied only after a complete copy.
            if (_settings.PreserveTimestamps)
                item.To.SetModified(item.TargetPath, item.Source.ModifiedUtc);
            if (_settings.FsyncAfterUpload && item.To is SftpFileSystem)
                item.To.Flush(item.TargetPath);
            item.Progress = 100;
            item.State = TransferState.Done;
        }
        catch (Exception ex) when (ex is not null)
        {
            // A cancelled token decides the outcome whatever the exception type, and a cancelled
            // item keeps its source → target text.
            item.State = token.IsCancellationRequested ? TransferState.Cancelled : TransferState.Failed;
            item.DetailText = token.IsCancellationRequested ? item.DetailText : ex.Message;
            // The partial file is kept when resume is on, since a retry appends to it.
            if (!_settings.ResumeTransfers && _settings.AutoCleanTempFiles)
                TryDelete(item);
        }
        finally
        {
            // Logging runs on the worker thread, before the switch to the UI thread.
            Log(item);
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                Changed();
                Notify(item);
                Finished?.Invoke(item);
                // Pumping here lets the next waiting item take the freed slot.
                Pump();
            });
            // Set after the UI work, so EnqueueAsync sees the final state when it counts.
            item.Ended.TrySetResult();
        }
    }

    /// <summary>False when the file is to be skipped; a new name is chosen for Rename. A retry writes where the first try did.</summary>
    private async Task<bool> ResolveConflictAsync(TransferItemViewModel item)
    {
        // A missing target or a conflict that was already resolved needs no decision.
        if (item.ConflictResolved || item.To.Find(item.TargetPath) is null)
            return item.ConflictResolved = true;
        var action = _settings.FileExistsAction;
        if (action == FileExistsAction.Ask)
            action = item.AskConflict is { } ask ? await Dispatcher.UIThread.InvokeAsync(() => ask(item.FileName)) : FileExistsAction.Skip;
        item.ConflictResolved = true;
        if (action == FileExistsAction.Rename)
        {
            var directory = item.To.Parent(item.TargetPath) ?? "";
            var (stem, extension) = (Path.GetFileNameWithoutExtension(item.FileName), Path.GetExtension(item.FileName));
            // The first check sees the existing file, so the loop runs at least once: report.txt
            // becomes report (1).txt, then report (2).txt, and so on until the name is free.
            for (var i = 1; item.To.Find(item.TargetPath) is not null; i++)
                item.TargetPath = item.To.Combine(directory, $"{stem} ({i}){extension}");
        }
        // Every action except Skip, Overwrite included, lets the copy go ahead.
        return action != FileExistsAction.Skip;
    }

    /// <summary>Copies from <paramref name="offset"/> on, held to the Transfer page's bandwidth limit.</summary>
    private async Task CopyAsync(TransferItemViewModel item, long offset, BackgroundActivityItem activity, CancellationToken token)
    {
        await using var input = item.From.OpenRead(item.Source.FullPath);
        if (offset > 0)
            input.Seek(offset, SeekOrigin.Begin);
        await using var output = item.To.OpenWrite(item.TargetPath, append: offset > 0);
        // Items whose target is the local file system use the download limit, all others use the
        // upload limit, and 0 means unlimited.
        var limit = !_settings.BandwidthLimitEnabled ? 0 : item.To is LocalFileSystem ? _settings.DownloadLimitMBps : _settings.UploadLimitMBps;
        var buffer = new byte[64 * 1024];
        var clock = Stopwatch.StartNew();
        long copied = 0;
        int read;
        while ((read = await input.ReadAsync(buffer, token)) > 0)
        {
            await output.WriteAsync(buffer.AsMemory(0, read), token);
            copied += read;
            // Progress includes the resumed offset, so a resumed copy starts from where it left
            // off; an empty source shows 100.
            item.Progress = item.Source.Size == 0 ? 100 : (offset + copied) * 100.0 / item.Source.Size;
            activity.Percent = item.Progress;
            // Sleeps when the copy is ahead of the rate: at 2 MB/s, 4 MiB copied after 1.5 s
            // should have taken 2 s, so it waits 0.5 s.
            if (limit > 0 && TimeSpan.FromSeconds(copied / (limit * 1048576)) - clock.Elapsed is { Ticks: > 0 } ahead)
                await Task.Delay(ahead, token);
        }
    }

    private static void TryDelete(TransferItemViewModel item)
    {
        try
        {
            // Deletes only what exists at the target path; errors are logged rather than thrown,
            // so the failure state stands.
            if (item.To.Find(item.TargetPath) is { } partial)
                item.To.Delete(partial, fast: false);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Renci.SshNet.Common.SshException)
        {
            FireAndForget.Log(nameof(TryDelete), ex);
        }
    }

    /// <summary>With the transfer log on, one line a transfer into the day's file; files past the retention are dropped.</summary>
    private void Log(TransferItemViewModel item)
    {
        if (!_settings.TransferLoggingEnabled)
            return;
        // An empty setting falls back to a transfers folder under the app's log directory.
        var directory = _settings.TransferLogDirectory.Length > 0 ? _settings.TransferLogDirectory : Path.Combine(AppPaths.LogDirectory, "transfers");
        Directory.CreateDirectory(directory);
        // Writes one tab-separated line into a file named for the local date: time, state, source
        // name:path, target name:path and source size.
        File.AppendAllText(Path.Combine(directory, $"transfers-{DateTime.Now:yyyy-MM-dd}.log"),
            $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{item.State}\t{item.From.Name}:{item.Source.FullPath}\t{item.To.Name}:{item.TargetPath}\t{item.Source.Size}{Environment.NewLine}");
        // Files last written more than LogRetentionDays days ago are deleted every time a transfer
        // is logged.
        foreach (var old in Directory.GetFiles(directory, "transfers-*.log").Where(f => File.GetLastWriteTime(f) < DateTime.Now.AddDays(-_settings.LogRetentionDays)))
            File.Delete(old);
    }

    private void Notify(TransferItemViewModel item)
    {
        // Skipped and Cancelled items produce no notification.
        if (!_settings.NotifyOnTransferComplete || item.State is not (TransferState.Done or TransferState.Failed))
            return;
        var failed = item.State == TransferState.Failed;
        var text = Strings.Format(failed ? "Transfer_FailedToast" : "Transfer_DoneToast", item.FileName);
        // A failed item's toast and notification both offer a retry action that calls Start again.
        _toasts.Show(text, failed ? ToastKind.Warning : ToastKind.Info, failed ? Strings.Get("Transfer_Retry") : null, failed ? () => Start(item) : null);
        _notifications.Post(item.FileName, text, item.DetailText, failed, failed ? Strings.Get("Transfer_Retry") : null, item.TargetPath, failed ? () => Start(item) : null);
    }

    /// <summary>
    /// These summary properties are computed from Transfers and have no setters, so every change to
    /// the queue raises them here.
    /// </summary>
    private void Changed()
    {
        this.RaisePropertyChanged(nameof(ActiveCount));
        this.RaisePropertyChanged(nameof(HasActive));
        this.RaisePropertyChanged(nameof(HasSummary));
        this.RaisePropertyChanged(nameof(SummaryText));
    }
}
