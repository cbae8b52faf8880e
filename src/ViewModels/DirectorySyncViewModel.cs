/*
 * Holds the state of a directory sync dialog and drives the sync engine from it. The user edits
 * the two paths and a DirectorySyncSettings, and Request turns them into a SyncRequest, swapping
 * source and target when the direction is reversed. Preview asks the engine for a plan and reports
 * how many steps it has. Run plans again from a fresh request, executes that plan with progress
 * reports, records a DirectorySyncResult and shows the work as a status bar activity. Cancel
 * reaches the running work through the token source kept in _run, which is set only while a run is
 * in progress.
 */
using Avalonia;
using Avalonia.Platform.Storage;
using ReactiveUI;
using VelaShell.Controls;
using VelaShell.Core.DirectorySync;
using ReactiveUI.Primitives;
using VelaShell.Core.Resources;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services.Sftp;

namespace VelaShell.ViewModels;

/// <summary>
/// Done and Total count plan steps as the engine reports them; Current is the item being worked on.
/// </summary>
public readonly record struct SyncRunProgress(int Done, int Total, string Current);

/// <summary>The outcome of a directory-sync run.</summary>
public sealed record DirectorySyncResult(
    int Succeeded, int Failed, bool Cancelled, bool TimestampsUnsupported,
    System.Collections.Generic.IReadOnlyList<string> Errors);

/// <summary>
/// The directory-sync editable settings — the parts of
/// <see cref="SyncRequest"/> the user tunes per run.
/// </summary>
public sealed class DirectorySyncSettings
{
    public SyncMode Mode { get; set; }
    public SyncDirection Direction { get; set; } = SyncDirection.SourceToTarget;
    /// <summary>
    /// All three compare criteria start on, so Criteria yields Timestamps | Size | Checksums until
    /// the user clears one.
    /// </summary>
    public bool CompareByTime { get; set; } = true;
    public bool CompareBySize { get; set; } = true;
    public bool CompareByChecksum { get; set; } = true;
    public bool DeleteExtraneous { get; set; }
    public bool ExistingOnly { get; set; }
    public string FileMask { get; set; } = string.Empty;

    /// <summary>The compare criteria as flags.</summary>
    public SyncCriteria Criteria =>
        (CompareByTime ? SyncCriteria.Timestamps : SyncCriteria.None)
        | (CompareBySize ? SyncCriteria.Size : SyncCriteria.None)
        | (CompareByChecksum ? SyncCriteria.Checksums : SyncCriteria.None);
}

/// <summary>The directory sync dialog: local and remote folder, the rules, a preview of the steps, the run and its outcome.</summary>
public sealed class DirectorySyncViewModel : ReactiveObject
{
    private readonly StatusBarViewModel _statusBar;
    /// <summary>
    /// Set by RunAsync for the length of a run and cleared in its finally block; while it is null,
    /// CancelCommand does nothing.
    /// </summary>
    private CancellationTokenSource? _run;

    public DirectorySyncViewModel(IFileSystem local, string localPath, IFileSystem remote, string remotePath, StatusBarViewModel statusBar)
    {
        (Local, LocalPath, Remote, RemotePath, _statusBar) = (local, localPath, remote, remotePath, statusBar);
        PreviewCommand = ReactiveCommand.CreateFromTask(PreviewAsync);
        RunCommand = ReactiveCommand.CreateFromTask(RunAsync);
        CancelCommand = ReactiveCommand.Create(() => { _run?.Cancel(); });
    }

    public IFileSystem Local { get; }
    public IFileSystem Remote { get; }
    public string LocalPath { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string RemotePath { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public DirectorySyncSettings Settings { get; } = new();

    /// <summary>0 local to remote, 1 remote to local.</summary>
    public int DirectionIndex { get => (int)Settings.Direction; set => Settings.Direction = (SyncDirection)Math.Max(0, value); }
    /// <summary>
    /// Negative indexes are clamped, so a value of -1 becomes mode 0 rather than an undefined enum
    /// value.
    /// </summary>
    public int ModeIndex { get => (int)Settings.Mode; set => Settings.Mode = (SyncMode)Math.Max(0, value); }
    /// <summary>
    /// Replaced by each preview and each run; it starts as an empty list.
    /// </summary>
    public IReadOnlyList<SyncAction> Plan { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public SyncRunProgress Progress { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public DirectorySyncResult? Result { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public string Status { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public bool IsRunning { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public ReactiveCommand<RxVoid, RxVoid> PreviewCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> RunCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CancelCommand { get; }

    /// <summary>
    /// Built anew on each read. With SourceToTarget the local side is the source; otherwise remote
    /// and local swap places, while mode, criteria, deletion, existing-only and mask pass through
    /// unchanged.
    /// </summary>
    public SyncRequest Request => Settings.Direction == SyncDirection.SourceToTarget
        ? new(Local, LocalPath, Remote, RemotePath, Settings.Mode, Settings.Criteria, Settings.DeleteExtraneous, Settings.ExistingOnly, Settings.FileMask)
        : new(Remote, RemotePath, Local, LocalPath, Settings.Mode, Settings.Criteria, Settings.DeleteExtraneous, Settings.ExistingOnly, Settings.FileMask);

    private async Task PreviewAsync()
    {
        try
        {
            Plan = await DirectorySyncEngine.PlanAsync(Request);
            Status = Strings.Format("Sync_PreviewStatus", Plan.Count);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Renci.SshNet.Common.SshException)
        {
            // Only IO, access and SSH errors are caught and shown as the status text; any other
            // exception propagates out of the command.
            Status = ex.Message;
        }
    }

    /// <summary>Plans again and runs the plan, shown as a background activity while it runs.</summary>
    private async Task RunAsync()
    {
        // Stored in _run so CancelCommand can signal it, and disposed when the method ends.
        using var run = _run = new CancellationTokenSource();
        var activity = new BackgroundActivityItem(Strings.Get("Sync_SynchronizeEllipsis")) { Percent = 0 };
        using var tracked = _statusBar.Track(activity);
        IsRunning = true;
        try
        {
            var request = Request;
            // Plans again rather than reusing the preview, so the run follows the current
            // settings; the request is read once so that planning and running share it.
            Plan = await DirectorySyncEngine.PlanAsync(request, run.Token);
            var (succeeded, failed, errors) = await DirectorySyncEngine.RunAsync(request, Plan, new Progress<(int Done, int Total, string Current)>(p =>
            {
                Progress = new SyncRunProgress(p.Done, p.Total, p.Current);
                // An empty plan shows as 100 percent instead of dividing by zero; for example, 3
                // of 12 done gives 25.
                activity.Percent = p.Total == 0 ? 100 : p.Done * 100.0 / p.Total;
            }), run.Token);
            Result = new DirectorySyncResult(succeeded, failed, false, false, errors);
        }
        catch (OperationCanceledException)
        {
            // On cancel, the last reported Done count is kept as the succeeded count, and no
            // failures or errors are recorded.
            Result = new DirectorySyncResult(Progress.Done, 0, true, false, []);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Renci.SshNet.Common.SshException)
        {
            // A thrown IO, access or SSH error counts as one failure whose message is the only
            // error.
            Result = new DirectorySyncResult(0, 1, false, false, [ex.Message]);
        }
        finally
        {
            IsRunning = false;
            _run = null;
        }
        // Result is set on each path through the try that reaches this line, since every handled
        // outcome assigns it.
        Status = Result.Cancelled ? Strings.Get("Sync_Cancelled") : Strings.Format("Sync_RunStatus", Result.Succeeded, Result.Failed);
    }
}
