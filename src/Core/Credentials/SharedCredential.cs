using System.Text.Json.Serialization;

namespace VelaShell.Core.Credentials;

/// <summary>A user name and secret that several sessions share. The secret is kept apart from the list.</summary>
public sealed class SharedCredential
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Username { get; set; } = "";

    [JsonIgnore]
    public string? Password { get; set; }

    public string? PrivateKeyPath { get; set; }

    [JsonIgnore]
    public string? PrivateKeyPassphrase { get; set; }

    /// <summary>The session that logged in with it last.</summary>
    public Guid? LastUsedBy { get; set; }

    /// <summary>It failed or changed since its last good login, so the next connect asks first.</summary>
    public bool NeedsConfirmation { get; set; }

    [JsonIgnore]
    public bool IsKey => !string.IsNullOrEmpty(PrivateKeyPath);

    /// <summary>A password credential without its password, or a key credential whose key file is gone.</summary>
    [JsonIgnore]
    public bool IsSecretMissing => IsKey ? !File.Exists(PrivateKeyPath) : string.IsNullOrEmpty(Password);
}

/// <summary>Where a session's credential comes from: a shared credential by id.</summary>
public sealed record CredentialReference(Guid SharedId)
{
    public static CredentialReference ForShared(Guid id) => new(id);
}
