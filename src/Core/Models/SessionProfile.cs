using System.Text.Json.Serialization;
using VelaShell.Core.Credentials;

namespace VelaShell.Core.Models;

public enum AuthMethod
{
    Password,
    PrivateKey,
    Agent
}

/// <summary>A saved SSH session.</summary>
public sealed class SessionProfile
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Group { get; set; } = "";
    public string Host { get; set; } = "";
    public int Port { get; set; } = 22;
    public string Username { get; set; } = "";
    public AuthMethod AuthMethod { get; set; } = AuthMethod.Password;
    public string? Password { get; set; }
    public string? PrivateKeyPath { get; set; }
    public string? PrivateKeyPassphrase { get; set; }

    /// <summary>When set, the user name and secret come from this shared credential.</summary>
    public CredentialReference? Credential { get; set; }

    /// <summary>The saved session that is connected first and carries this one.</summary>
    public Guid? JumpHostId { get; set; }

    [JsonIgnore]
    public string DisplayName => Name.Length > 0 ? Name : $"{Username}@{Host}";

    /// <summary>user@host:port, as the connecting tab and the status bar show it.</summary>
    [JsonIgnore]
    public string Target => $"{Username}@{Host}:{Port}";

    public SessionProfile Clone() => (SessionProfile)MemberwiseClone();
}
