using ReactiveUI;
using Renci.SshNet;

namespace VelaShell.Core.Models;

/// <summary>One live SSH connection of a saved session; disposing it closes the connection and the hops it runs over.</summary>
public sealed class SshSession : ReactiveObject, IDisposable
{
    private readonly IDisposable? _carrier;
    private SessionStatus _status = SessionStatus.Connected;

    public SshSession(SessionProfile profile, SshClient client, IDisposable? carrier = null)
    {
        Profile = profile;
        Client = client;
        _carrier = carrier;
        ConnectedAt = DateTime.Now;
        client.ErrorOccurred += (_, _) => Status = SessionStatus.Disconnected;
    }

    public SessionProfile Profile { get; }
    public SshClient Client { get; }
    public DateTime ConnectedAt { get; }

    /// <summary>The fingerprint of the host key the connection was let in with.</summary>
    public string? HostKeyFingerprint { get; init; }
    public SessionStatus Status { get => _status; set => this.RaiseAndSetIfChanged(ref _status, value); }

    public void Dispose()
    {
        Status = SessionStatus.Disconnected;
        Client.Dispose();
        _carrier?.Dispose();
    }
}
