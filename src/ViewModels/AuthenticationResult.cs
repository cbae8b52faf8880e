/*
 * Immutable record carrying a username, authentication method, optional password, key or
 * certificate data, and two flags.
 */
using VelaShell.Core.Models;

namespace VelaShell.ViewModels;

/// <summary>
/// UpdateSharedCredential defaults to false when omitted; the other parameters must always be
/// passed, nullable ones possibly as null.
/// </summary>
public sealed record AuthenticationResult(
    string Username,
    AuthMethod AuthMethod,
    System.Security.SecureString? Password,
    string? PrivateKeyPath,
    string? PrivateKeyPassphrase,
    string? CertificatePath,
    bool RememberPassword,
    bool UpdateSharedCredential = false);
