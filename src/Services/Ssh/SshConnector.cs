/*
 * Opens SSH connections for saved sessions, and SFTP channels on connections already open.
 * ConnectAsync audits the result of OpenAsync. OpenAsync first connects any jump host through
 * ConnectAsync itself and tunnels to the target over a loopback port. It then settles the login: a
 * shared-credential confirmation, a prompt when no secret is on hand, and a fresh prompt after
 * each refusal. Every attempt goes through ConnectCheckedAsync, which closes the client before
 * asking the verifier about an unknown host key and then reconnects. The returned SshSession owns
 * the jump session, so disposing it closes the whole chain.
 */
using System.Net;
using Renci.SshNet;
using Renci.SshNet.Common;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Core.Services;
using VelaShell.ViewModels;
using AuthenticationResult = VelaShell.ViewModels.AuthenticationResult;

namespace VelaShell.Services.Ssh;

/// <summary>Asks for a login that a session lacks or that the server refused; null when the user cancels.</summary>
public interface ILoginPrompt
{
    /// <summary>
    /// OpenAsync passes a null error on the first ask and the server's refusal message after a
    /// login was refused.
    /// </summary>
    Task<AuthenticationResult?> AskAsync(SessionProfile profile, string username, string? error);
}

/// <summary>Asks whether to log in with a shared credential; false cancels the connect.</summary>
public interface ISharedCredentialPrompt
{
    /// <summary>
    /// A false answer makes ConfirmSharedCredentialAsync throw, which ends the connect before the
    /// target connection is tried.
    /// </summary>
    Task<bool> ConfirmAsync(SharedCredentialPromptContext context);
}

/// <summary>
/// Opens SSH connections for saved sessions: the credential (own, shared, key file, default key or agent),
/// the proxy of the settings, the jump host, and the host key check.
/// </summary>
public sealed class SshConnector(
    ISettingsService settings,
    ISessionRepository sessions,
    ISharedCredentialStore credentials,
    HostKeyVerifier verifier,
    ILoginPrompt loginPrompt,
    ISharedCredentialPrompt sharedCredentialPrompt,
    SshKeyService keys,
    IAuditLogService audit)
{
    /// <summary>
    /// Applied to every ConnectionInfo that CreateConnectionInfoAsync builds, both direct and
    /// proxied.
    /// </summary>
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// When cancellation was requested, the filter lets the exception pass without a failure entry.
    /// A jump host goes through here too, so each hop gets its own audit entries.
    /// </summary>
    public async Task<SshSession> ConnectAsync(SessionProfile profile, IProgress<string>? progress, CancellationToken cancellationToken)
    {
        try
        {
            var session = await OpenAsync(profile, progress, cancellationToken);
            audit.Record("Connection", "Connected", profile, profile.Target);
            return session;
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            audit.Record("Connection", "Connect failed", profile, $"{profile.Target}: {ex.Message}", isProblem: true);
            throw;
        }
    }

    private async Task<SshSession> OpenAsync(SessionProfile profile, IProgress<string>? progress, CancellationToken cancellationToken)
    {
        // Declared outside the try so the catch can close an open jump session whichever later
        // step fails.
        SshSession? jump = null;
        ForwardedPortLocal? tunnel = null;
        try
        {
            var (host, port) = (profile.Host, profile.Port);
            // Only a direct connection uses the proxy of the settings. Through a jump host the
            // target is reached over the loopback tunnel, although the jump's own connect may
            // still use the proxy.
            var useProxy = true;
            if (profile.JumpHostId is { } jumpId)
            {
                var jumpProfile = sessions.Find(jumpId) ?? throw new InvalidOperationException(Strings.Get("Connect_JumpHostMissing"));
                progress?.Report(Strings.Format("Connect_ViaJumpHost", jumpProfile.DisplayName));
                // The jump profile may have a jump host of its own, so a chain is connected hop by
                // hop through this same path.
                jump = await ConnectAsync(jumpProfile, progress, cancellationToken);
                tunnel = new ForwardedPortLocal(IPAddress.Loopback.ToString(), 0, profile.Host, (uint)profile.Port);
                jump.Client.AddForwardedPort(tunnel);
                tunnel.Start();
                (host, port, useProxy) = (IPAddress.Loopback.ToString(), (int)tunnel.BoundPort, false);
            }
            progress?.Report(Strings.Format("Connect_Connecting", profile.Host, profile.Port));
            // Runs before any login prompt, so a cancelled confirmation ends the connect without
            // asking for a login.
            await ConfirmSharedCredentialAsync(profile);
            // The answer stays null when the session's own or shared secret is used, and Remember
            // is then skipped.
            var (login, answer) = HasSecret(profile) ? (profile, null) : await AskLoginAsync(profile, null);
            while (true)
            {
                // Rebuilt on every pass because a refused login is replaced by the newly typed
                // one.
                var info = await CreateConnectionInfoAsync(login, host, port, useProxy, cancellationToken);
                (SshClient Client, string Fingerprint) connected;
                try
                {
                    // The host key is checked against the profile's real host and port, even when
                    // the socket goes to the loopback tunnel. With no trusted fingerprint, the key
                    // must be known or verified.
                    connected = await ConnectCheckedAsync(() => new SshClient(info), profile.Host, profile.Port, null, cancellationToken);
                }
                catch (SshAuthenticationException ex)
                {
                    // A login from the prompt has no credential reference, so only the first
                    // refusal of a shared credential flags it.
                    MarkSharedCredential(login, profile.Id, failed: true);
                    audit.Record("Connection", "Login refused", profile, $"{profile.Target}: {ex.Message}", isProblem: true);
                    (login, answer) = await AskLoginAsync(profile, ex.Message);
                    // Loops until a login succeeds; cancelling the prompt throws out of the loop.
                    continue;
                }
                if (answer is not null)
                    Remember(profile, login, answer);
                // When the prompt wrote into the shared credential, the profile is marked because
                // it still holds the reference. Otherwise the login is marked, and a prompted
                // login has no reference, so nothing changes.
                MarkSharedCredential(answer?.UpdateSharedCredential == true ? profile : login, profile.Id, failed: false);
                AddToAgent(login);
                // The jump session becomes the carrier, disposed together with this session.
                return new SshSession(profile, connected.Client, jump) { HostKeyFingerprint = connected.Fingerprint };
            }
        }
        catch
        {
            // Covers every failure, cancellation included, so no jump connection is left open.
            jump?.Dispose();
            throw;
        }
    }

    /// <summary>An SFTP channel on a connected session's login; the key the session was let in with is trusted, another is checked as at connect.</summary>
    public async Task<SftpClient> OpenSftpAsync(SshSession session, CancellationToken cancellationToken)
    {
        // Reuses the session's ConnectionInfo: the same address (the tunnel port when jumped),
        // login and proxy. The session's fingerprint passes without asking the verifier again.
        return (await ConnectCheckedAsync(() => new SftpClient(session.Client.ConnectionInfo), session.Profile.Host, session.Profile.Port,
            session.HostKeyFingerprint, cancellationToken)).Client;
    }

    /// <summary>
    /// Connects a client; a host key not on record fails that try, is decided by the verifier while no connection waits,
    /// and once trusted the client connects again accepting that key. Returns the client and the fingerprint of the key it accepted.
    /// </summary>
    private async Task<(T Client, string Fingerprint)> ConnectCheckedAsync<T>(Func<T> create, string host, int port, string? trusted,
        CancellationToken cancellationToken) where T : BaseClient
    {
        // Each pass creates a new client, since a failed one is disposed.
        while (true)
        {
            HostKeyInfo? unknown = null;
            // Filled in by the handler; stays empty if no host key arrives.
            var fingerprint = "";
            var client = create();
            client.HostKeyReceived += (_, e) =>
            {
                var key = new HostKeyInfo(host, port, e.HostKeyName, e.HostKey);
                fingerprint = key.Fingerprint;
                // An untrusted key makes the connect fail with SshConnectionException, which the
                // first catch takes because unknown is set.
                e.CanTrust = key.Fingerprint == trusted || verifier.IsKnown(key);
                unknown = e.CanTrust ? null : key;
            };
            try
            {
                await client.ConnectAsync(cancellationToken);
                return (client, fingerprint);
            }
            catch (SshConnectionException) when (unknown is { } key)
            {
                // Closed before asking, so no half-open connection waits while the user decides.
                client.Dispose();
                // Once accepted, the key's fingerprint is passed as trusted on the next pass, so
                // that key connects even if the verifier does not report it as known.
                if (!await verifier.VerifyAsync(key))
                    throw new SshConnectionException(Strings.Get("HostKey_NotVerified"));
                trusted = key.Fingerprint;
            }
            catch
            {
                // Other failures, including a refused login, go up to OpenAsync unchanged.
                client.Dispose();
                throw;
            }
        }
    }

    /// <summary>Before a shared credential that failed or changed, or that another session used last, the user says whether to go on.</summary>
    private async Task ConfirmSharedCredentialAsync(SessionProfile profile)
    {
        // No prompt when the session has no shared credential, or when the referenced one cannot
        // be found.
        if (profile.Credential is not { } reference || credentials.Find(reference.SharedId) is not { } shared)
            return;
        // A recent failure takes precedence. A credential last used by this session, or never
        // used, needs no prompt.
        SharedCredentialPromptReason? reason = shared.NeedsConfirmation ? SharedCredentialPromptReason.RecentFailure
            : shared.LastUsedBy is { } last && last != profile.Id ? SharedCredentialPromptReason.CrossConsumer
            : null;
        // The number of saved sessions that reference the credential, shown in the prompt.
        var usage = sessions.GetAll().Count(s => s.Credential?.SharedId == shared.Id);
        if (reason is { } why && !await sharedCredentialPrompt.ConfirmAsync(new SharedCredentialPromptContext(shared.Name, usage, why)))
            throw new InvalidOperationException(Strings.Get("Login_Cancelled"));
    }

    /// <summary>Records how a login with a shared credential went: the session it served, or that it failed.</summary>
    private void MarkSharedCredential(SessionProfile login, Guid sessionId, bool failed)
    {
        if (login.Credential is not { } reference || credentials.Find(reference.SharedId) is not { } shared)
            return;
        // A failure only sets the flag. A success records the session and clears the flag.
        if (failed)
            shared.NeedsConfirmation = true;
        else
            (shared.LastUsedBy, shared.NeedsConfirmation) = (sessionId, false);
        credentials.Save(shared);
    }

    /// <summary>Whether the session's login has the secret its method needs: a password, or a key file or the default key.</summary>
    private bool HasSecret(SessionProfile profile)
    {
        var shared = profile.Credential is { } reference ? credentials.Find(reference.SharedId) : null;
        // A reference to a missing credential counts as having a secret, so no prompt appears and
        // ResolveAuthentication then throws its missing-credential error.
        if (profile.Credential is not null && shared is null)
            return true;
        // The method comes from the profile even with a shared credential. A shared password wins
        // when it is not null, and a key method falls back to the default key.
        return profile.AuthMethod switch
        {
            AuthMethod.Password => !string.IsNullOrEmpty(shared?.Password ?? profile.Password),
            AuthMethod.PrivateKey => !string.IsNullOrWhiteSpace(KeyFile(shared is null ? profile.PrivateKeyPath : shared.PrivateKeyPath)),
            _ => true
        };
    }

    /// <summary>Asks for the login; the session as typed in stands for this connect. Cancel fails the connect.</summary>
    private async Task<(SessionProfile Login, AuthenticationResult Answer)> AskLoginAsync(SessionProfile profile, string? error)
    {
        // The prompt is filled in with the shared credential's user name when one exists.
        var username = profile.Credential is { } reference ? credentials.Find(reference.SharedId)?.Username ?? profile.Username : profile.Username;
        var answer = await loginPrompt.AskAsync(profile, username, error) ?? throw new InvalidOperationException(Strings.Get("Login_Cancelled"));
        // The clone keeps the saved profile untouched. Its credential reference is cleared so the
        // typed login is used as given, with the password turned into a plain string through
        // NetworkCredential.
        var login = profile.Clone();
        (login.Username, login.AuthMethod, login.Password, login.PrivateKeyPath, login.PrivateKeyPassphrase, login.Credential) =
            (answer.Username, answer.AuthMethod, answer.Password is null ? null : new NetworkCredential("", answer.Password).Password,
                answer.PrivateKeyPath, answer.PrivateKeyPassphrase, null);
        return (login, answer);
    }

    /// <summary>After a login typed into the prompt: into the shared credential, or into the saved session, as the prompt chose.</summary>
    private void Remember(SessionProfile profile, SessionProfile login, AuthenticationResult answer)
    {
        // Writing the shared credential wins. When it is chosen but the credential is missing, the
        // session itself is remembered if RememberPassword is set.
        if (answer.UpdateSharedCredential && profile.Credential is { } reference && credentials.Find(reference.SharedId) is { } shared)
        {
            (shared.Username, shared.Password, shared.PrivateKeyPath, shared.PrivateKeyPassphrase) =
                (login.Username, login.Password, login.PrivateKeyPath, login.PrivateKeyPassphrase);
            credentials.Save(shared);
        }
        else if (answer.RememberPassword && sessions.Find(profile.Id) is { } saved)
        {
            (saved.Username, saved.AuthMethod, saved.Password, saved.PrivateKeyPath, saved.PrivateKeyPassphrase, saved.Credential) =
                (login.Username, login.AuthMethod, login.Password, login.PrivateKeyPath, login.PrivateKeyPassphrase, null);
            // The session is read fresh from the repository, so its other fields keep their saved
            // values.
            sessions.Save([saved]);
        }
    }

    /// <summary>The user name and authentication methods of a session, after its shared credential and the default key.</summary>
    public (string Username, AuthenticationMethod[] Methods) ResolveAuthentication(SessionProfile profile)
    {
        var username = profile.Username;
        string? password = profile.Password, keyPath = profile.PrivateKeyPath, passphrase = profile.PrivateKeyPassphrase;
        if (profile.Credential is { } reference)
        {
            // A shared credential replaces all four values, including a null password or key path.
            var shared = credentials.Find(reference.SharedId) ?? throw new InvalidOperationException(Strings.Get("Profile_CredSourceMissing"));
            (username, password, keyPath, passphrase) = (shared.Username, shared.Password, shared.PrivateKeyPath, shared.PrivateKeyPassphrase);
        }
        // A key login gives one method. An agent login offers every key of the agent. Otherwise
        // password and keyboard-interactive are both offered with the same password, or an empty
        // one when it is null.
        AuthenticationMethod[] methods = profile.AuthMethod switch
        {
            AuthMethod.PrivateKey => [new PrivateKeyAuthenticationMethod(username, LoadKey(KeyFile(keyPath), passphrase))],
            AuthMethod.Agent => [new PrivateKeyAuthenticationMethod(username, SshAgent.FromEnvironment().GetKeys().ToArray())],
            _ => [new PasswordAuthenticationMethod(username, password ?? ""), KeyboardInteractive(username, password ?? "")]
        };
        return (username, methods);
    }

    private async Task<ConnectionInfo> CreateConnectionInfoAsync(SessionProfile profile, string host, int port, bool useProxy, CancellationToken cancellationToken)
    {
        var (username, methods) = ResolveAuthentication(profile);
        var proxy = useProxy ? ResolveProxy(settings.Settings, host) : null;
        if (proxy is null)
            return new ConnectionInfo(host, port, username, methods) { Timeout = Timeout };
        // Unless DisableDnsHost is set, a host name is resolved locally and its first address is
        // handed to the proxy. Otherwise the name goes to the proxy as is.
        if (!settings.Settings.DisableDnsHost && !IPAddress.TryParse(host, out _))
            host = (await Dns.GetHostAddressesAsync(host, cancellationToken))[0].ToString();
        return new ConnectionInfo(host, port, username, proxy.Value.Type, proxy.Value.Host, proxy.Value.Port,
            proxy.Value.Username, proxy.Value.Password, methods) { Timeout = Timeout };
    }

    /// <summary>The proxy a connection to <paramref name="host"/> goes through, or null for a direct one.</summary>
    public static (ProxyTypes Type, string Host, int Port, string Username, string Password)? ResolveProxy(AppSettings settings, string host)
    {
        switch (settings.ProxyType)
        {
            case ProxyKind.Http:
                return (ProxyTypes.Http, settings.ProxyUrl, settings.ProxyPort, settings.ProxyUsername, settings.ProxyPassword);
            case ProxyKind.Socks5:
                return (ProxyTypes.Socks5, settings.ProxyUrl, settings.ProxyPort, settings.ProxyUsername, settings.ProxyPassword);
            case ProxyKind.System:
                var target = new Uri("https://" + host);
                if (HttpClient.DefaultProxy.GetProxy(target) is not { } uri || uri == target)
                    return null;
                // Any scheme starting with socks maps to Socks5; every other scheme maps to Http.
                var type = uri.Scheme.StartsWith("socks", StringComparison.OrdinalIgnoreCase) ? ProxyTypes.Socks5 : ProxyTypes.Http;
                var user = Uri.UnescapeDataString(uri.UserInfo.Split(':')[0]);
                // For user info u:p%40x, the user is u and the password is p@x, taken after the
                // first colon. Without a colon the password is empty.
                var password = uri.UserInfo.Contains(':') ? Uri.UnescapeDataString(uri.UserInfo[(uri.UserInfo.IndexOf(':') + 1)..]) : "";
                return (type, uri.Host, uri.Port, user, password);
            default:
                // Any other kind connects directly.
                return null;
        }
    }

    /// <summary>The session's key file, else the default key of the key folder.</summary>
    private string? KeyFile(string? keyPath) =>
        keyPath ?? (string.IsNullOrWhiteSpace(settings.Settings.DefaultAuthKey) ? null : keys.PathOf(settings.Settings.DefaultAuthKey));

    /// <summary>With "add keys to agent" on, the key file that logged in goes to the running agent.</summary>
    private void AddToAgent(SessionProfile login)
    {
        // Skipped unless the setting is on, the login uses a key file or the default key without a
        // passphrase, and an agent socket is set.
        if (!settings.Settings.AddKeysToAgent || login.AuthMethod != AuthMethod.PrivateKey || KeyFile(login.PrivateKeyPath) is not { } path
            || !string.IsNullOrEmpty(login.PrivateKeyPassphrase) || Environment.GetEnvironmentVariable("SSH_AUTH_SOCK") is not { Length: > 0 })
            return;
        try
        {
            // Waits at most five seconds. A Win32Exception, for example when ssh-add cannot be
            // started, is logged and the connect still succeeds.
            using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ssh-add", ["-q", path])
                { RedirectStandardError = true, RedirectStandardInput = true });
            process?.WaitForExit(5000);
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            FireAndForget.Log(nameof(AddToAgent), ex);
        }
    }

    private static PrivateKeyFile LoadKey(string? path, string? passphrase)
    {
        // Also reached when the session has no key path and no default key is set.
        if (string.IsNullOrWhiteSpace(path))
            throw new InvalidOperationException(Strings.Get("Connect_NoKeyFile"));
        return string.IsNullOrEmpty(passphrase) ? new PrivateKeyFile(path) : new PrivateKeyFile(path, passphrase);
    }

    private static KeyboardInteractiveAuthenticationMethod KeyboardInteractive(string username, string password)
    {
        var method = new KeyboardInteractiveAuthenticationMethod(username);
        // Every prompt of the exchange gets the same password, whatever it asks for.
        method.AuthenticationPrompt += (_, e) =>
        {
            foreach (var prompt in e.Prompts)
                prompt.Response = password;
        };
        return method;
    }
}
