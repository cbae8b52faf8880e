/*
 * Loopback tests for host key checks, login methods, proxies, jump hosts and the connecting tab.
 * The host key tests use the shared settings and the known-host store to decide when a prompt
 * appears, and WaitForPrompt picks up the prompt window. Other tests call SshConnector directly
 * and await it synchronously, changing settings and environment between calls and putting them
 * back afterwards. FreePort supplies a loopback port that nothing should be listening on.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class HostKeyAndAuthTests
{
    private static HostKeyPromptViewModel WaitForPrompt(MainWindow window)
    {
        // The host key prompt is an owned window of the main window, so the helper waits for it to
        // appear before reading its view model.
        Loopback.WaitUntil(() => window.OwnedWindows.OfType<HostKeyPromptView>().Any());
        return (HostKeyPromptViewModel)window.OwnedWindows.OfType<HostKeyPromptView>().Single().DataContext!;
    }

    [AvaloniaFact]
    public void The_first_connect_asks_for_the_key_trusting_it_stops_the_question_and_a_changed_key_asks_again()
    {
        var window = Loopback.MainWindow();
        var settings = Loopback.Service<ISettingsService>().Settings;
        var knownHosts = Loopback.Service<IKnownHostStore>();
        // Makes an unknown host key raise a prompt instead of being accepted silently.
        settings.ConfirmFirstHostKey = true;

        var connecting = window.ViewModel().Connect(Loopback.Profile());
        var prompt = WaitForPrompt(window);
        Assert.False(prompt.IsKeyChanged);
        Assert.StartsWith("SHA256:", prompt.Fingerprint);
        Assert.Contains("[SHA256]", prompt.RandomArt);
        // Waits until more than the connector's timeout has passed before answering. This shows
        // that a slow answer to the prompt does not make the connect time out. The wait is allowed
        // up to 30 seconds.
        var answerAt = DateTime.UtcNow + SshConnector.Timeout + TimeSpan.FromSeconds(1);
        Loopback.WaitUntil(() => DateTime.UtcNow > answerAt, seconds: 30);
        ((ICommand)prompt.TrustPermanentlyCommand).Execute(null);
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        // Permanent trust stores the shown fingerprint for this host and port.
        var trusted = knownHosts.Find(Loopback.Host, Loopback.Port)!;
        Assert.Equal(prompt.Fingerprint, trusted.Fingerprint);

        Loopback.Connect(window, Loopback.Profile());

        // The record's with expression stores a different fingerprint for the same host, so the
        // next connect sees a changed key.
        knownHosts.Trust(trusted with { Fingerprint = "SHA256:an-older-key" });
        connecting = window.ViewModel().Connect(Loopback.Profile());
        prompt = WaitForPrompt(window);
        Assert.True(prompt.IsKeyChanged);
        Assert.Equal("SHA256:an-older-key", prompt.KnownFingerprint);
        ((ICommand)prompt.CancelCommand).Execute(null);
        Loopback.WaitUntil(() => connecting.HasError);
        // Cancelling the changed-key prompt fails the connect with the HostKey_NotVerified detail.
        Assert.Equal(Core.Resources.Strings.Get("HostKey_NotVerified"), connecting.StatusDetail);

        // With blocking turned on, a changed key fails the connect with no prompt at all, and the
        // error detail names the stored fingerprint.
        settings.BlockOnHostKeyChange = true;
        connecting = window.ViewModel().Connect(Loopback.Profile());
        Loopback.WaitUntil(() => connecting.HasError);
        Assert.Contains("SHA256:an-older-key", connecting.StatusDetail);
        Assert.Empty(window.OwnedWindows);
    }

    [AvaloniaFact]
    public void Open_sftp_asks_for_an_unknown_key_once_for_the_session_and_its_sftp_channel()
    {
        var window = Loopback.MainWindow();
        Loopback.Service<ISettingsService>().Settings.ConfirmFirstHostKey = true;
        var connecting = window.ViewModel().OpenSftp(Loopback.Profile());
        ((ICommand)WaitForPrompt(window).TrustOnceCommand).Execute(null);
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        Assert.Single(window.ViewModel().Workspace.Documents.OfType<SftpDocumentViewModel>());
        Assert.Empty(window.OwnedWindows);
        Assert.Null(Loopback.Service<IKnownHostStore>().Find(Loopback.Host, Loopback.Port));
    }

    [AvaloniaFact]
    public void Logins_by_key_file_with_or_without_passphrase_default_key_shared_credential_and_agent()
    {
        Loopback.MainWindow();
        var connector = Loopback.Service<SshConnector>();
        // Blocks on the connect task so each login can be checked one after another in the test
        // thread.
        SshSession Login(SessionProfile profile) => Loopback.Await(connector.ConnectAsync(profile, null, CancellationToken.None));

        using (var session = Login(Loopback.Profile(AuthMethod.PrivateKey, password: null, key: "client_ed25519")))
            Assert.True(session.Client.IsConnected);

        var withPassphrase = Loopback.Profile(AuthMethod.PrivateKey, password: null, key: "client_ed25519_pass");
        withPassphrase.PrivateKeyPassphrase = "key-pass";
        using (Login(withPassphrase)) { }

        // With no key on the profile, the connector falls back to the default key setting, given
        // here as a file path.
        Loopback.Service<ISettingsService>().Settings.DefaultAuthKey = Path.Combine(Loopback.Dir, "client_ed25519");
        using (Login(Loopback.Profile(AuthMethod.PrivateKey, password: null))) { }

        var shared = Guid.NewGuid();
        Loopback.Service<Core.Credentials.ISharedCredentialStore>().Save(new() { Id = shared, Name = "team", Username = Loopback.User, Password = Loopback.Password });
        var byCredential = Loopback.Profile(password: null);
        (byCredential.Username, byCredential.Credential) = ("someone-else", Core.Credentials.CredentialReference.ForShared(shared));
        using (Login(byCredential)) { }
        Loopback.Service<Core.Credentials.ISharedCredentialStore>().Delete(shared);

        Environment.SetEnvironmentVariable("SSH_AUTH_SOCK", Path.Combine(Loopback.Dir, "agent.sock"));
        using (Login(Loopback.Profile(AuthMethod.Agent, password: null))) { }
        // Without SSH_AUTH_SOCK there is no agent, and an agent login throws
        // InvalidOperationException.
        Environment.SetEnvironmentVariable("SSH_AUTH_SOCK", null);
        Assert.Throws<InvalidOperationException>(() => Login(Loopback.Profile(AuthMethod.Agent, password: null)));
    }

    [AvaloniaFact]
    public void Connections_go_through_the_socks5_and_http_proxies_and_a_jump_host()
    {
        Loopback.MainWindow();
        var connector = Loopback.Service<SshConnector>();
        var settings = Loopback.Service<ISettingsService>().Settings;
        (settings.ProxyType, settings.ProxyUrl, settings.ProxyPort) = (ProxyKind.Socks5, "127.0.0.1", 1080);
        using (var session = Loopback.Await(connector.ConnectAsync(Loopback.Profile(), null, CancellationToken.None)))
            Assert.Equal(Renci.SshNet.ProxyTypes.Socks5, session.Client.ConnectionInfo.ProxyType);
        (settings.ProxyType, settings.ProxyPort) = (ProxyKind.Http, 8888);
        using (var session = Loopback.Await(connector.ConnectAsync(Loopback.Profile(), null, CancellationToken.None)))
            Assert.Equal(Renci.SshNet.ProxyTypes.Http, session.Client.ConnectionInfo.ProxyType);
        // Pointing the proxy at a port with nothing listening makes the connect fail, which shows
        // the proxy setting is really used.
        settings.ProxyPort = FreePort();
        Assert.ThrowsAny<Exception>(() => Loopback.Await(connector.ConnectAsync(Loopback.Profile(), null, CancellationToken.None)));
        settings.ProxyType = ProxyKind.None;

        var jump = Loopback.Profile();
        Loopback.Service<ISessionRepository>().Save([jump]);
        var target = Loopback.Profile(AuthMethod.PrivateKey, password: null, key: "client_ed25519");
        target.JumpHostId = jump.Id;
        using var carried = Loopback.Await(connector.ConnectAsync(target, null, CancellationToken.None));
        // The session runs through the jump host, so the client's port is not the loopback
        // server's port. The remote command still runs as the target user.
        Assert.NotEqual(Loopback.Port, carried.Client.ConnectionInfo.Port);
        Assert.Equal("velatest", carried.Client.RunCommand("whoami").Result.Trim());
        Loopback.Service<ISessionRepository>().Delete([jump.Id]);
    }

    [AvaloniaFact]
    public void The_connecting_tab_cancels_a_connect_that_hangs_retries_it_and_closes()
    {
        var window = Loopback.MainWindow();
        // This listener takes TCP connections but never speaks SSH, so a connect to it hangs until
        // it is cancelled.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        var profile = Loopback.Profile();
        profile.Port = ((IPEndPoint)silent.LocalEndpoint).Port;
        var connecting = window.ViewModel().Connect(profile);
        void Click(string key)
        {
            Dispatcher.UIThread.RunJobs();
            // Finds the one visible button in the connecting view whose text is the localized
            // label, and raises its Click event directly.
            window.GetVisualDescendants().OfType<ConnectingDocumentView>().Single().GetVisualDescendants().OfType<Button>()
                .Single(b => b.IsEffectivelyVisible && b.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == Core.Resources.Strings.Get(key)))
                .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        Loopback.WaitUntil(() => connecting.IsConnecting);
        Click("Cancel");
        Loopback.WaitUntil(() => connecting.HasError);
        Assert.Equal(Core.Resources.Strings.Get("Connecting_Cancelled"), connecting.StatusTitle);

        // Reconnect restarts the attempt at once, so IsConnecting is true without waiting.
        Click("Reconnect");
        Assert.True(connecting.IsConnecting);
        Click("Cancel");
        Loopback.WaitUntil(() => connecting.HasError);
        Click("CloseTab");
        Assert.Empty(window.ViewModel().Workspace.Documents);
        silent.Stop();
    }

    internal static int FreePort()
    {
        // Binding port 0 makes the system choose a free port. The listener is stopped straight
        // away, so the port is free again when it is returned.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
