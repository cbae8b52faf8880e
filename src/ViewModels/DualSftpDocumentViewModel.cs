/*
 * Browses two SFTP connections side by side in one tab and copies files between them. Each pane
 * gets its own file system over its own client. The two copy commands pass the source pane, the
 * target pane and the target endpoint to CopyAsync, which queues the selected entries through the
 * shared transfer queue. Closing the tab detaches the panes, disposes both SFTP clients and starts
 * disconnecting both endpoints without waiting for them.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using Renci.SshNet;
using VelaShell.Core.DirectorySync;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.PluginSdk.Protocols;
using VelaShell.Services.Sftp;

namespace VelaShell.ViewModels;

/// <summary>A dual SFTP tab: two servers (or one twice) side by side; compare their folders and copy between them through this computer.</summary>
public sealed class DualSftpDocumentViewModel : SftpDocumentBase
{
    private readonly FileTransferViewModel _transfers;

    public DualSftpDocumentViewModel(DualSftpEndpoint left, SftpClient leftSftp, DualSftpEndpoint right, SftpClient rightSftp, AppSettings settings,
        FileTransferViewModel transfers) : base(left.Session)
    {
        (Left, Right, _transfers) = (left, right, transfers);
        Title = $"SFTP · {left.Profile.DisplayName} ⇄ {right.Profile.DisplayName}";
        LeftBrowser = new SftpPaneViewModel(new SftpFileSystem(leftSftp, left.Session.Client, left.Profile.DisplayName), settings);
        // The right file system's name gets a " (2)" suffix, so the two sides can be told apart
        // when both are the same server.
        RightBrowser = new SftpPaneViewModel(new SftpFileSystem(rightSftp, right.Session.Client, right.Profile.DisplayName + " (2)"), settings);
        CompareDirectoriesCommand = ReactiveCommand.CreateFromTask(CompareAsync);
        CopyLeftToRightCommand = ReactiveCommand.CreateFromTask(() => CopyAsync(LeftBrowser, RightBrowser, Right));
        CopyRightToLeftCommand = ReactiveCommand.CreateFromTask(() => CopyAsync(RightBrowser, LeftBrowser, Left));
        // Each pane's own transfer action copies to the opposite pane.
        LeftBrowser.TransferCommand = CopyLeftToRightCommand;
        RightBrowser.TransferCommand = CopyRightToLeftCommand;
    }

    public DualSftpEndpoint Left { get; }
    public DualSftpEndpoint Right { get; }
    public SftpPaneViewModel LeftBrowser { get; }
    public SftpPaneViewModel RightBrowser { get; }
    public string? StatusText { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public ReactiveCommand<RxVoid, RxVoid> CompareDirectoriesCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CopyLeftToRightCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CopyRightToLeftCommand { get; }

    /// <summary>
    /// Both panes reload their current folders concurrently, and the task ends when both have
    /// finished.
    /// </summary>
    public Task LoadAsync() => Task.WhenAll(LeftBrowser.NavigateAsync(LeftBrowser.CurrentPath), RightBrowser.NavigateAsync(RightBrowser.CurrentPath));

    private async Task CompareAsync()
    {
        try
        {
            // Compares the file lists the panes already hold for their current folders.
            var result = await DirectorySyncEngine.CompareAsync(LeftBrowser.Files, LeftBrowser.CurrentPath, RightBrowser.Files, RightBrowser.CurrentPath);
            StatusText = Strings.Format("DualSftp_CompareSummary", result.Same, result.Different.Count, result.OnlyLeft.Count, result.OnlyRight.Count);
        }
        catch (Exception ex) when (ex is IOException or Renci.SshNet.Common.SshException)
        {
            StatusText = ex.Message;
        }
    }

    /// <summary>The chosen entries of one side stream through this computer into the other side's folder.</summary>
    private async Task CopyAsync(SftpPaneViewModel from, SftpPaneViewModel to, DualSftpEndpoint target)
    {
        if (!target.AcceptsStreamedUploads)
        {
            StatusText = Strings.Get("DualSftp_NoStreamedUploads");
            return;
        }
        // The selection is copied to a list first, then every entry is queued at once, and the
        // queue itself limits how many run. Each task yields the number of files it copied, so a
        // selected folder counts all the files inside it.
        var copied = await Task.WhenAll(from.SelectedEntries.ToList().Select(e => _transfers.EnqueueAsync(from.Files, e, to.Files, to.CurrentPath, askConflict: AskConflict)));
        StatusText = Strings.Format("DualSftp_Copied", copied.Sum(), to.CurrentPath);
        // Reloads the target folder so the copied files show up.
        await to.NavigateAsync(to.CurrentPath);
    }

    public override void OnClosed()
    {
        base.OnClosed();
        LeftBrowser.Detach();
        RightBrowser.Detach();
        LeftBrowser.Remote.Client.Dispose();
        RightBrowser.Remote.Client.Dispose();
        // The disconnect tasks are discarded, so closing does not wait for them.
        _ = Left.DisconnectAsync(Left.SessionId, CancellationToken.None);
        _ = Right.DisconnectAsync(Right.SessionId, CancellationToken.None);
    }
}
