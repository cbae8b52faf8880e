namespace VelaShell.Core.Models;

/// <summary>A host key the user has trusted: host, port, key type and SHA256 fingerprint.</summary>
public sealed record KnownHost(string Host, int Port, string KeyType, string Fingerprint);
