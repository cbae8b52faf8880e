/*
 * Runs a four-step connection check for one session profile and keeps the outcome for display and
 * export. RunAsync walks the steps in order through RunStepAsync. RunStepAsync moves each step
 * item to Running, then to Ok or Failed, and on failure fills the issue text and suggestions. The
 * steps are chained with &&, so the first failure leaves every later step Pending. The handshake
 * step reuses the socket the TCP step opened, while the authentication step opens its own session
 * through the connector. BuildReport turns the current step items and issue into plain text.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Services.Ssh;

namespace VelaShell.ViewModels;

/// <summary>
/// Pending marks a step not yet reached in the current run, which includes every step after one
/// that failed.
/// </summary>
public enum DiagnosticStepState
{
    Pending,
    Running,
    Ok,
    Failed
}

/// <summary>Checks a session's connection step by step: name resolution, TCP connect, SSH handshake, authentication.</summary>
public sealed class ConnectionDiagnosticsViewModel : ReactiveObject
{
    /// <summary>
    /// The order here is the step index RunStepAsync receives, and each key builds resource names
    /// such as Diag_StepTcp and Diag_SuggestTcp1.
    /// </summary>
    private static readonly string[] StepKeys = ["Dns", "Tcp", "Handshake", "Auth"];
    private readonly SessionProfile _profile;
    private readonly SshConnector _connector;
    private bool _isRunning;
    private string _issueTitle = "";
    private string _issueDetail = "";
    /// <summary>
    /// Set when a run ends, so CanExport stays false until at least one run has finished.
    /// </summary>
    private bool _hasRun;

    public ConnectionDiagnosticsViewModel(SessionProfile profile, SshConnector connector)
    {
        _profile = profile;
        _connector = connector;
        foreach (var key in StepKeys)
            Steps.Add(new DiagnosticStepItemViewModel(Strings.Get("Diag_Step" + key)));
        // The command is disabled while a run is in progress, so two runs never update the same
        // step items at once.
        RunCommand = ReactiveCommand.CreateFromTask(RunAsync, this.WhenAnyValue(x => x.IsRunning, running => !running));
    }

    public string Subtitle => $"{_profile.DisplayName} · {_profile.Target}";
    public ObservableCollection<DiagnosticStepItemViewModel> Steps { get; } = [];
    public ObservableCollection<string> Suggestions { get; } = [];
    public ReactiveCommand<RxVoid, RxVoid> RunCommand { get; }

    public bool IsRunning
    {
        get => _isRunning;
        private set
        {
            this.RaiseAndSetIfChanged(ref _isRunning, value);
            // HasIssue, AllPassed and CanExport are computed and announced only here, so they
            // refresh when a run starts and when it ends.
            RaiseOutcome();
        }
    }

    public bool HasIssue => !IsRunning && Steps.Any(s => s.State == DiagnosticStepState.Failed);
    public bool AllPassed => !IsRunning && _hasRun && Steps.All(s => s.State == DiagnosticStepState.Ok);
    public bool CanExport => !IsRunning && _hasRun;
    public string IssueTitle { get => _issueTitle; private set => this.RaiseAndSetIfChanged(ref _issueTitle, value); }
    public string IssueDetail { get => _issueDetail; private set => this.RaiseAndSetIfChanged(ref _issueDetail, value); }

    private async Task RunAsync()
    {
        IsRunning = true;
        foreach (var step in Steps)
            step.Set(DiagnosticStepState.Pending, "");
        Suggestions.Clear();
        IssueTitle = IssueDetail = "";
        // Shared between the step lambdas: the DNS step fills the addresses, and the TCP step
        // leaves its open client for the handshake step.
        IPAddress[] addresses = [];
        TcpClient? tcp = null;
        try
        {
            var ok = await RunStepAsync(0, async () =>
                {
                    // A literal IP address skips the lookup and becomes the only address.
                    addresses = IPAddress.TryParse(_profile.Host, out var ip) ? [ip] : await Dns.GetHostAddressesAsync(_profile.Host);
                    return string.Join(", ", addresses.Select(a => a.ToString()));
                })
                && await RunStepAsync(1, async () =>
                {
                    // Only the first resolved address is tried, with a socket of that address's
                    // family.
                    tcp = new TcpClient(addresses[0].AddressFamily);
                    // Each network step has its own timeout of SshConnector.Timeout; when it
                    // expires the awaited call throws, and RunStepAsync records that as the
                    // failure.
                    using var timeout = new CancellationTokenSource(SshConnector.Timeout);
                    await tcp.ConnectAsync(addresses[0], _profile.Port, timeout.Token);
                    return $"{addresses[0]}:{_profile.Port}";
                })
                && await RunStepAsync(2, async () =>
                {
                    using var timeout = new CancellationTokenSource(SshConnector.Timeout);
                    // Reads the server's identification line from the socket that is already
                    // connected; tcp is set here because this step only runs after the TCP step
                    // succeeded.
                    var banner = await ReadBannerAsync(tcp!.GetStream(), timeout.Token);
                    return banner.StartsWith("SSH-", StringComparison.Ordinal)
                        ? banner
                        : throw new InvalidDataException(Strings.Format("Diag_NotSsh", banner));
                })
                && await RunStepAsync(3, async () =>
                {
                    // Authentication goes through the connector's full connect on a separate
                    // connection, and the session is disposed as soon as the host key algorithm
                    // has been read.
                    using var session = await _connector.ConnectAsync(_profile, null, CancellationToken.None);
                    return session.Client.ConnectionInfo.CurrentHostKeyAlgorithm ?? "";
                });
        }
        finally
        {
            tcp?.Dispose();
            // _hasRun is set before IsRunning turns false because the IsRunning setter raises the
            // outcome properties, and those read _hasRun.
            _hasRun = true;
            IsRunning = false;
        }
    }

    /// <summary>
    /// Runs one check on the step at the given index and returns whether it passed. Exceptions
    /// become a Failed step instead of propagating, so the &amp;&amp; chain in RunAsync simply
    /// stops.
    /// </summary>
    private async Task<bool> RunStepAsync(int index, Func<Task<string>> check)
    {
        var step = Steps[index];
        step.Set(DiagnosticStepState.Running, "");
        var clock = Stopwatch.StartNew();
        try
        {
            var detail = await check();
            step.Set(DiagnosticStepState.Ok, $"{detail} ({clock.ElapsedMilliseconds} ms)");
            return true;
        }
        catch (Exception ex)
        {
            step.Set(DiagnosticStepState.Failed, ex.Message);
            IssueTitle = step.Title;
            IssueDetail = ex.Message;
            // Each failed step adds two suggestions from the resources; a failed DNS step, for
            // example, adds Diag_SuggestDns1 and Diag_SuggestDns2.
            foreach (var n in new[] { 1, 2 })
                Suggestions.Add(Strings.Get($"Diag_Suggest{StepKeys[index]}{n}"));
            return false;
        }
    }

    private static async Task<string> ReadBannerAsync(Stream stream, CancellationToken cancellationToken)
    {
        var line = new StringBuilder();
        var buffer = new byte[1];
        // Reads one byte at a time so nothing past the line is consumed. It stops at a newline, at
        // end of stream or after 255 characters, and each byte is taken as one character.
        while (line.Length < 255 && await stream.ReadAsync(buffer, cancellationToken) == 1 && buffer[0] != '\n')
            line.Append((char)buffer[0]);
        // A CRLF line ending leaves a trailing carriage return, which is trimmed here.
        return line.ToString().TrimEnd('\r');
    }

    /// <summary>The steps and their outcome as plain text.</summary>
    public string BuildReport()
    {
        var report = new StringBuilder()
            .AppendLine(Strings.Get("Diag_Title"))
            .AppendLine(Subtitle)
            .AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            .AppendLine();
        foreach (var step in Steps)
            report.AppendLine($"[{step.StatusText}] {step.Title}{(step.HasDetail ? " — " + step.Detail : "")}");
        // The issue block and its suggestions are added only when a step failed and no run is in
        // progress.
        if (HasIssue)
        {
            report.AppendLine().AppendLine(Strings.Get("Diag_IssueFound") + IssueTitle).AppendLine(IssueDetail);
            foreach (var suggestion in Suggestions)
                report.AppendLine("- " + suggestion);
        }
        return report.ToString();
    }

    private void RaiseOutcome()
    {
        this.RaisePropertyChanged(nameof(HasIssue));
        this.RaisePropertyChanged(nameof(AllPassed));
        this.RaisePropertyChanged(nameof(CanExport));
    }
}

/// <summary>
/// One row of the diagnostics list; in this code its state changes only through Set.
/// </summary>
public sealed class DiagnosticStepItemViewModel(string title) : ReactiveObject
{
    private DiagnosticStepState _state;
    private string _detail = "";

    public string Title { get; } = title;
    public DiagnosticStepState State => _state;
    public string Detail => _detail;
    public bool HasDetail => Detail.Length > 0;
    public bool IsPending => State == DiagnosticStepState.Pending;
    public bool IsRunning => State == DiagnosticStepState.Running;
    public bool IsOk => State == DiagnosticStepState.Ok;
    public bool IsFailed => State == DiagnosticStepState.Failed;
    public bool IsWarning => false;
    /// <summary>
    /// The status text comes from a resource key per state, e.g. Diag_StateFailed.
    /// </summary>
    public string StatusText => Strings.Get("Diag_State" + State);

    /// <summary>
    /// Sets the state and detail together and raises every property derived from them, since none
    /// of those properties has its own setter.
    /// </summary>
    internal void Set(DiagnosticStepState state, string detail)
    {
        _state = state;
        _detail = detail;
        foreach (var name in new[] { nameof(State), nameof(Detail), nameof(HasDetail), nameof(IsPending), nameof(IsRunning), nameof(IsOk), nameof(IsFailed), nameof(StatusText) })
            this.RaisePropertyChanged(name);
    }
}
