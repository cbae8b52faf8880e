namespace VelaShell.Core.Credentials;

/// <summary>A user name and secret that several sessions share.</summary>
public sealed class SharedCredential
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Username { get; set; } = "";
    public string? Password { get; set; }
    public string? PrivateKeyPath { get; set; }
    public string? PrivateKeyPassphrase { get; set; }
}

/// <summary>Where a session's credential comes from: a shared credential by id.</summary>
public sealed record CredentialReference(Guid SharedId)
{
    public static CredentialReference ForShared(Guid id) => new(id);
}
