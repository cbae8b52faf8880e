using ReactiveUI;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking.ViewModels;
using VelaShell.ViewModels;

namespace VelaShell.Docking;

/// <summary>A terminal tab; closing it closes the terminal's connection.</summary>
public sealed class TerminalDocument : DockTabViewModel
{
    public TerminalDocument(TerminalTabViewModel terminal)
    {
        Terminal = terminal;
        Title = terminal.Title;
        AccentBrush = terminal.AccentBrush;
        Icon = terminal.SessionIcon;
        terminal.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(TerminalTabViewModel.Title))
                Title = terminal.Title;
        };
    }

    public TerminalTabViewModel? Terminal { get; }

    public override void OnClosed() => Terminal?.Dispose();
}

/// <summary>Base of the SFTP browser tabs.</summary>
public abstract class SftpDocumentBase : DockTabViewModel
{
    protected SftpDocumentBase(SshSession session) => Session = session;

    public SshSession Session { get; }
    public string ToolTip => TitleToolTip;

    /// <summary>Asks, from this tab's view, what to do with a file that exists at a transfer's target.</summary>
    public Func<string, Task<FileExistsAction>>? AskConflict { get; set; }

    /// <summary>Raised when the tab closes, for the windows it opened.</summary>
    public event Action? Closed;

    public override void OnClosed() => Closed?.Invoke();
}

/// <summary>A plugin's workspace tab.</summary>
public class PluginWorkspaceDocument : DockTabViewModel
{
    private SessionStatus _status;

    public SessionStatus Status { get => _status; set => this.RaiseAndSetIfChanged(ref _status, value); }
    public string ToolTipText => TitleToolTip;
}

/// <summary>Stands in the workspace while a session connects; on success the document it yields takes its place.</summary>
public sealed class ConnectingDocument : DockTabViewModel
{
    private readonly Func<IProgress<string>, CancellationToken, Task<DockTabViewModel>> _connect;
    private CancellationTokenSource? _cts;
    private bool _isConnecting;
    private bool _hasError;
    private string _statusTitle = "";
    private string _statusDetail = "";

    public ConnectingDocument(string title, string target, Func<IProgress<string>, CancellationToken, Task<DockTabViewModel>> connect)
    {
        Title = title;
        Target = target;
        _connect = connect;
    }

    /// <summary>Raised on the UI thread with the document that replaces this one.</summary>
    public event Action<ConnectingDocument, DockTabViewModel>? Connected;

    public string Target { get; }
    public override bool IsConnecting => _isConnecting;
    public override bool HasConnectionError => HasError;
    public bool HasError
    {
        get => _hasError;
        private set
        {
            this.RaiseAndSetIfChanged(ref _hasError, value);
            this.RaisePropertyChanged(nameof(HasConnectionError));
        }
    }
    public string StatusTitle { get => _statusTitle; private set => this.RaiseAndSetIfChanged(ref _statusTitle, value); }
    public string StatusDetail { get => _statusDetail; private set => this.RaiseAndSetIfChanged(ref _statusDetail, value); }

    public async void Start()
    {
        if (_isConnecting)
            return;
        using var cts = _cts = new CancellationTokenSource();
        SetConnecting(true);
        HasError = false;
        StatusTitle = Strings.Get("Connecting_Title");
        StatusDetail = "";
        try
        {
            var document = await _connect(new Progress<string>(step => { if (_isConnecting) StatusDetail = step; }), cts.Token);
            SetConnecting(false);
            Connected?.Invoke(this, document);
            return;
        }
        catch (Exception ex)
        {
            StatusTitle = Strings.Get(cts.IsCancellationRequested ? "Connecting_Cancelled" : "Connecting_Failed");
            StatusDetail = cts.IsCancellationRequested ? "" : ex.Message;
        }
        finally
        {
            _cts = null;
        }
        SetConnecting(false);
        HasError = true;
    }

    public void Cancel() => _cts?.Cancel();

    public void Retry() => Start();

    public override void OnClosed() => Cancel();

    private void SetConnecting(bool value)
    {
        _isConnecting = value;
        this.RaisePropertyChanged(nameof(IsConnecting));
    }
}
