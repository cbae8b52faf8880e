/*
 * Wraps an SSH session's interactive shell for a terminal tab. The view reads and writes through
 * Stream: output is read from the shell and re-encoded as UTF-8 from the chosen remote encoding,
 * optionally recorded, while typed input is converted to that encoding and also sent to the tabs
 * of the same sync input channel. Shell events and a 10-second latency probe update the connection
 * state on the UI thread. The tab owns the session, and Dispose releases the timer, the channel
 * membership, the shell, the recorder and the session.
 */
using System.Diagnostics;
using System.Text;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using ReactiveUI;
using Renci.SshNet;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking.Models;
using VelaShell.Services;

namespace VelaShell.ViewModels;

/// <summary>An interactive shell of a live SSH session, shown by a terminal tab.</summary>
public sealed class TerminalTabViewModel : ReactiveObject, IDisposable
{
    /// <summary>
    /// A host always picks the same accent within one run of the program, by its hash modulo the
    /// number of entries.
    /// </summary>
    private static readonly string[] Accents = ["#8B7CF6", "#4FA3F7", "#4CAF50", "#F5B041", "#E57373", "#4DD0E1"];
    private readonly ShellStream _shell;
    private readonly DispatcherTimer _latencyTimer;
    private SessionStatus _connectionStatus = SessionStatus.Connected;
    private TimeSpan? _latency;
    private string _connectionError = "";
    private SyncInputChannel? _syncChannel;
    private bool _disposed;
    private Encoding _encoding = Encoding.UTF8;
    private string _encodingName = "UTF-8";
    private string _terminalSize = "120×32";
    private byte[] _raw = [];
    private char[] _chars = [];
    /// <summary>
    /// A stateful decoder that keeps a multi-byte character split across two reads until the rest
    /// arrives.
    /// </summary>
    private Decoder _decoder = Encoding.UTF8.GetDecoder();

    /// <summary>
    /// Registers the code page encodings, so EncodingName accepts names beyond the ones built into
    /// .NET.
    /// </summary>
    static TerminalTabViewModel() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    private TerminalTabViewModel(SshSession session, ShellStream shell)
    {
        Session = session;
        _shell = shell;
        Title = session.Profile.DisplayName;
        // The uint cast keeps the remainder non-negative for negative hash codes.
        AccentBrush = new ImmutableSolidColorBrush(Color.Parse(Accents[(int)((uint)session.Profile.Host.GetHashCode() % Accents.Length)]));
        if (Application.Current?.TryGetResource("Icon.terminal", null, out var resource) == true && resource is Geometry icon)
            SessionIcon = new DockTabIcon(icon);
        // The shell raises these events off the UI thread, so the state change is posted there.
        _shell.Closed += (_, _) => Dispatcher.UIThread.Post(() => MarkDisconnected(Strings.Get("Terminal_Closed")));
        _shell.ErrorOccurred += (_, e) => Dispatcher.UIThread.Post(() => MarkDisconnected(e.Exception.Message));
        ResourceMonitor = new ResourceMonitorViewModel(session);
        _latencyTimer = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Background, (_, _) => MeasureLatency());
        _latencyTimer.Start();
        // Runs one measurement at once, so a latency shows before the first tick.
        MeasureLatency();
    }

    /// <summary>Opens an interactive shell on the session; the terminal owns the session from then on.</summary>
    public static async Task<TerminalTabViewModel> OpenAsync(SshSession session)
    {
        try
        {
            // Both calls block, so they run on the thread pool. The shell starts at 120×32,
            // matching the initial TerminalSize. The login shell's path is cut to its file name;
            // for example, "/bin/bash" gives "bash".
            var (shell, shellName) = await Task.Run(() => (
                session.Client.CreateShellStream("xterm-256color", 120, 32, 0, 0, 65536),
                Path.GetFileName(session.Client.RunCommand("echo $SHELL").Result.Trim())));
            return new TerminalTabViewModel(session, shell) { ShellName = shellName };
        }
        catch
        {
            // On failure the session is disposed here and the exception rethrown, so the caller
            // never holds a session that no tab owns.
            session.Dispose();
            throw;
        }
    }

    public SshSession Session { get; }
    public string ShellName { get; private init; } = "";
    public string TerminalSize { get => _terminalSize; private set => this.RaiseAndSetIfChanged(ref _terminalSize, value); }
    public string Title { get; }
    public IBrush AccentBrush { get; }
    public DockTabIcon? SessionIcon { get; }
    public ResourceMonitorViewModel? ResourceMonitor { get; }

    /// <summary>The shell as the terminal view sees it: reading gives its output as UTF-8, writing is typed input.</summary>
    public Stream Stream => _stream ??= new TerminalStream(this);

    private Stream? _stream;

    /// <summary>The character set the remote side speaks; the terminal view always sees UTF-8.</summary>
    public string EncodingName
    {
        get => _encodingName;
        set
        {
            if (value == _encodingName)
                return;
            // An unknown name throws here, before any state changes. A new decoder drops any
            // partial character left from the old encoding.
            _encoding = Encoding.GetEncoding(value);
            _decoder = _encoding.GetDecoder();
            this.RaiseAndSetIfChanged(ref _encodingName, value);
        }
    }

    public SessionStatus ConnectionStatus
    {
        get => _connectionStatus;
        private set
        {
            this.RaiseAndSetIfChanged(ref _connectionStatus, value);
            this.RaisePropertyChanged(nameof(Status));
            this.RaisePropertyChanged(nameof(IsConnected));
        }
    }

    public SessionStatus Status => ConnectionStatus;
    public bool IsConnected => ConnectionStatus == SessionStatus.Connected;
    public TimeSpan? Latency { get => _latency; private set => this.RaiseAndSetIfChanged(ref _latency, value); }
    public string ConnectionError { get => _connectionError; private set => this.RaiseAndSetIfChanged(ref _connectionError, value); }

    public SyncInputChannel? SyncChannel
    {
        get => _syncChannel;
        private set
        {
            this.RaiseAndSetIfChanged(ref _syncChannel, value);
            this.RaisePropertyChanged(nameof(IsInSyncChannel));
            this.RaisePropertyChanged(nameof(SyncChannelLabel));
            this.RaisePropertyChanged(nameof(SyncChannelBrush));
        }
    }

    /// <summary>
    /// SyncChannel is a nullable value, so HasValue tells whether the tab is in a channel.
    /// </summary>
    public bool IsInSyncChannel => SyncChannel.HasValue;
    public string SyncChannelLabel => SyncChannel?.ToString() ?? "";
    public IBrush? SyncChannelBrush => SyncChannel is { } channel ? SyncInputChannels.BrushOf(channel) : null;

    public void JoinSyncChannel(SyncInputChannel channel)
    {
        SyncInputChannels.Join(this, channel);
        SyncChannel = channel;
    }

    public void LeaveSyncChannel()
    {
        SyncInputChannels.Leave(this);
        SyncChannel = null;
    }

    /// <summary>Sends typed input to the shell, and to every other terminal of this one's sync channel.</summary>
    public void SendInput(ReadOnlySpan<byte> data)
    {
        Write(data);
        // Peers receive the data through their private Write, which converts to each peer's own
        // encoding and does not forward further, so input never echoes around the channel.
        foreach (var peer in SyncInputChannels.PeersOf(this))
            peer.Write(data);
    }

    public void Resize(int columns, int rows)
    {
        if (!IsConnected)
            return;
        _shell.ChangeWindowSize((uint)columns, (uint)rows, 0, 0);
        // TerminalSize is set on the UI thread through Post, whichever thread calls Resize.
        Dispatcher.UIThread.Post(() => TerminalSize = $"{columns}×{rows}");
    }

    private void Write(ReadOnlySpan<byte> data)
    {
        if (!IsConnected)
            return;
        // Typed input arrives as UTF-8 and is converted only when the remote encoding is something
        // else.
        _shell.Write(_encoding is UTF8Encoding ? data : Encoding.Convert(Encoding.UTF8, _encoding, data.ToArray()));
        _shell.Flush();
    }

    /// <summary>Reads what the shell printed and re-encodes it as UTF-8 from the encoding in force when it arrived.</summary>
    private int ReadOutput(Span<byte> buffer)
    {
        // Reads at most a third of the buffer, since each decoded char needs at most three UTF-8
        // bytes. For example, a 4096-byte buffer reads up to 1365 bytes, which give at most 1365
        // chars and at most 4095 UTF-8 bytes.
        var size = Math.Max(1, buffer.Length / 3);
        if (_raw.Length < size)
            (_raw, _chars) = (new byte[size], new char[size]);
        var count = _shell.Read(_raw, 0, size);
        if (_encoding is not UTF8Encoding)
            count = Encoding.UTF8.GetBytes(_chars.AsSpan(0, _decoder.GetChars(_raw, 0, count, _chars, 0)), buffer);
        else
            _raw.AsSpan(0, count).CopyTo(buffer);
        // The recording gets the UTF-8 bytes exactly as the view sees them.
        Recorder?.Write(buffer[..count]);
        return count;
    }

    /// <summary>Records the output while Settings.AutoRecordSessions was on when the terminal opened.</summary>
    public Core.Recording.ISessionRecorder? Recorder { get; set; }

    /// <summary>
    /// Adapts the tab to a Stream: reads block on the shell's output, and writes count as typed
    /// input, so sync-channel peers receive them too. It has no length or position.
    /// </summary>
    private sealed class TerminalStream(TerminalTabViewModel terminal) : Stream
    {
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => terminal.ReadOutput(buffer.AsSpan(offset, count));
        public override int Read(Span<byte> buffer) => terminal.ReadOutput(buffer);
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => terminal.SendInput(buffer.AsSpan(offset, count));
        public override void Write(ReadOnlySpan<byte> buffer) => terminal.SendInput(buffer);
    }

    private void MarkDisconnected(string error)
    {
        // Only the first disconnect is recorded; later events keep that error, and a disposed tab
        // ignores them.
        if (_disposed || !IsConnected)
            return;
        ConnectionError = error;
        ConnectionStatus = SessionStatus.Disconnected;
        _latencyTimer.Stop();
        // Leaves the sync channel, so peers stop writing to this tab.
        LeaveSyncChannel();
    }

    /// <summary>The round trip of a no-op command over the connection.</summary>
    private async void MeasureLatency()
    {
        if (!IsConnected)
            return;
        try
        {
            var clock = Stopwatch.StartNew();
            await Task.Run(() => Session.Client.RunCommand("true"));
            Latency = clock.Elapsed;
        }
        catch (Exception ex) when (ex is Renci.SshNet.Common.SshException or ObjectDisposedException or InvalidOperationException)
        {
            Latency = null;
        }
    }

    public void Dispose()
    {
        // Idempotent. Setting _disposed first also makes any posted MarkDisconnected return early.
        if (_disposed)
            return;
        _disposed = true;
        _latencyTimer.Stop();
        SyncInputChannels.Leave(this);
        _shell.Dispose();
        Recorder?.Dispose();
        Session.Dispose();
        // Set last, so bindings see the tab disconnected after the resources are released.
        ConnectionStatus = SessionStatus.Disconnected;
    }
}
