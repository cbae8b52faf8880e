using System.Net;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Recording;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class SecurityTests
{
    /// <summary>
    /// This is the live settings object from the service container. Changes take effect in the
    /// running app at once and must be reverted by the test.
    /// </summary>
    private static AppSettings Settings => Loopback.Service<ISettingsService>().Settings;

    [AvaloniaFact]
    public void Known_hosts_are_listed_masked_and_a_deleted_one_is_asked_about_again()
    {
        var window = Loopback.MainWindow();
        var store = Loopback.Service<IKnownHostStore>();
        // The list is expected in this order: the host trusted here first, then the loopback host
        // that the connect below adds.
        store.Trust(new KnownHost("10.1.2.3", 22, "ssh-ed25519", "SHA256:other"));
        Loopback.Connect(window, Loopback.Profile());
        var settings = window.OpenSettings("SetSecurity_Title");
        Dispatcher.UIThread.RunJobs();
        var vm = (SettingsViewModel)settings.DataContext!;
        Assert.Equal(["10.1.2.3", Loopback.Host], vm.KnownHosts.Select(k => k.Host));
        // The address sits in a Run inside the TextBlock's Inlines, so Text is not compared. It
        // must be visible while masking is off.
        Assert.Contains(settings.Page!.GetVisualDescendants().OfType<TextBlock>(), t => t.Inlines?.Any(i => (i as Avalonia.Controls.Documents.Run)?.Text == "10.1.2.3") == true && t.IsVisible);
        vm.MaskKnownHostAddresses = true;
        Dispatcher.UIThread.RunJobs();
        // With masking on, the masked host and port must be effectively visible, which means every
        // ancestor is shown too.
        Assert.Contains(settings.Page!.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "••••••••••:•••" && t.IsEffectivelyVisible);

        // Deleting the loopback entry makes its key unknown again. With ConfirmFirstHostKey set,
        // the next connect must bring up the host key prompt.
        vm.RemoveKnownHostCommand.Execute(vm.KnownHosts.Single(k => k.Host == Loopback.Host)).Subscribe();
        Assert.Single(vm.KnownHosts);
        Settings.ConfirmFirstHostKey = true;
        var connecting = window.ViewModel().Connect(Loopback.Profile());
        // Trusting permanently through the prompt lets the connect finish. The connecting document
        // leaving Workspace.Documents marks that the connect has finished.
        Loopback.WaitUntil(() => window.OwnedWindows.OfType<HostKeyPromptView>().Any());
        ((ICommand)((HostKeyPromptViewModel)window.OwnedWindows.OfType<HostKeyPromptView>().Single().DataContext!).TrustPermanentlyCommand).Execute(null);
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        // Masking is switched back off so the shared setting does not carry over into other tests.
        vm.MaskKnownHostAddresses = false;
        settings.Close();
    }

    [AvaloniaFact]
    public void A_failed_login_and_a_changed_host_key_are_problems_in_the_audit_log_which_filters_and_drops_old_entries()
    {
        var window = Loopback.MainWindow();
        // The wrong password is followed by a login prompt that is dismissed with the secondary
        // button. The attempt ends in an error and leaves refused-login and failed-connect
        // entries.
        var connecting = window.ViewModel().Connect(Loopback.Profile(password: "wrong"));
        Loopback.Press(Loopback.Dialog<LoginPromptViewModel>(window).Dialog, primary: false);
        Loopback.WaitUntil(() => connecting.HasError);
        var known = Loopback.Service<IKnownHostStore>();
        Loopback.Connect(window, Loopback.Profile());
        // A good connect first stores the server's key. Replacing the stored fingerprint makes the
        // next connect see a changed key, which BlockOnHostKeyChange turns into an error.
        known.Trust(known.Find(Loopback.Host, Loopback.Port)! with { Fingerprint = "SHA256:before" });
        Settings.BlockOnHostKeyChange = true;
        connecting = window.ViewModel().Connect(Loopback.Profile());
        Loopback.WaitUntil(() => connecting.HasError);

        // An entry 400 days old is appended straight to the log file as one JSON line, to check
        // that loading drops entries this old.
        var old = new AuditEntry(DateTime.Now.AddDays(-400), "Connection", "Ancient", null, "", "old", true);
        File.AppendAllText(AppPaths.FileIn("audit.log"), System.Text.Json.JsonSerializer.Serialize(old) + Environment.NewLine);
        // OnlyProblems is set before loading, so Rows holds only problem entries from the start.
        var log = new AuditLogViewModel(Loopback.Service<IAuditLogService>(), Loopback.Service<ISessionRepository>()) { OnlyProblems = true };
        Loopback.Await(log.LoadAsync());
        Assert.Contains(log.Rows, r => r.ActionText == "Login refused" && r.SessionDisplay == "loopback");
        Assert.Contains(log.Rows, r => r.ActionText == "Connect failed" && r.SessionDisplay == "loopback");
        Assert.Contains(log.Rows, r => r.ActionText == "Changed key blocked" && r.DetailText.Contains("SHA256:before"));
        Assert.DoesNotContain(log.Rows, r => r.ActionText == "Ancient" || !r.IsProblem);
        log.SearchText = "SHA256:before";
        Assert.All(log.Rows, r => Assert.Contains("SHA256:before", r.DetailText));
        // The selected index is the category's position in Categories plus one. Combined with the
        // search text, only the blocked-key row remains.
        log.SelectedRoleIndex = Array.IndexOf(AuditLogViewModel.Categories, "HostKey") + 1;
        Assert.Equal("Changed key blocked", Assert.Single(log.Rows).ActionText);
    }

    [AvaloniaFact]
    public void A_recorded_session_replays_its_output_in_the_player()
    {
        var window = Loopback.MainWindow();
        // Auto-recording is on only for this session, and the finally block switches it off even
        // if a step throws.
        Settings.AutoRecordSessions = true;
        try
        {
            var terminal = Loopback.Connect(window, Loopback.Profile());
            Loopback.Type(terminal, "ls /\n");
            Loopback.ReadUntil(window, terminal, "etc");
            // Closing the terminal document ends the recorded session before the recordings are
            // listed.
            window.ViewModel().Workspace.RequestClose(window.ViewModel().Workspace.Documents.OfType<Docking.TerminalDocument>().Single());
        }
        finally
        {
            Settings.AutoRecordSessions = false;
        }
        // A cut-off event line is appended to the first recording, and the player must still play
        // the intact part that holds etc.
        File.AppendAllText(Loopback.Service<ISessionRecordingStore>().List()[0].Path, "[9.5, \"o\", \"cut off");
        var settings = window.OpenSettings("SetSecurity_Title");
        Dispatcher.UIThread.RunJobs();
        Loopback.Click(settings.Page!, "SetSecurity_OpenPlayer");
        // The player may be owned by the main window or by the settings window, so both lists are
        // searched.
        var player = window.OwnedWindows.Concat(settings.OwnedWindows).OfType<RecordingPlayerView>().Single();
        var vm = (RecordingPlayerViewModel)player.DataContext!;
        Loopback.WaitUntil(() => vm.SelectedRecording is not null);
        // Speed 50 keeps playback short enough for the wait on IsPlaying turning false.
        vm.Speed = 50;
        vm.PlayCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => vm.Output.Contains("etc") && !vm.IsPlaying);
        // Play after playback has ended starts it again. Stop then ends it, and a second Stop
        // while idle must not fail.
        vm.PlayCommand.Execute().Subscribe();
        Assert.True(vm.IsPlaying);
        vm.StopCommand.Execute().Subscribe();
        Loopback.WaitUntil(() => !vm.IsPlaying);
        vm.StopCommand.Execute().Subscribe();
        player.Close();
        settings.Close();
    }

    [AvaloniaFact]
    public void An_ssh_link_connects_after_a_confirmation_a_trusted_target_without_one_and_the_handler_is_registered()
    {
        var window = Loopback.MainWindow();
        var launch = Loopback.Service<ExternalLaunch>();
        var link = $"ssh://{Loopback.User}@{Loopback.Host}:{Loopback.Port}";
        var sessions = Loopback.Service<ISessionRepository>();
        // Saved sessions for the link's target are deleted first, so the link is treated as a new
        // target and the trust steps below start from none.
        sessions.Delete(sessions.GetAll().Where(s => s.Target == $"{Loopback.User}@{Loopback.Host}:{Loopback.Port}").Select(s => s.Id));
        // External launch is still off at this point, so the link is ignored and the result is
        // null.
        Assert.Null(Loopback.Await(launch.HandleAsync([link], window)));
        (Settings.AllowExternalLaunch, Settings.ConfirmExternalLaunch, Settings.TrustedLaunchTargets) = (true, true, []);
        try
        {
            // The handler waits on the confirmation message. Ticking its checkbox before
            // confirming records the target as trusted, which HasTrustedLaunchTargets shows below.
            var first = launch.HandleAsync([link], window);
            var ask = Loopback.Message(window, Strings.Format("Launch_Confirm", $"{Loopback.User}@{Loopback.Host}:{Loopback.Port}"));
            ask.GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = true;
            Loopback.Press(ask, primary: true);
            var (prompt, login) = Loopback.Dialog<LoginPromptViewModel>(window);
            login.Password = Loopback.Password;
            Loopback.Press(prompt, primary: true);
            // The task completes with the connecting document, which leaves the workspace once the
            // login succeeds.
            var connecting = Loopback.Await(first)!;
            Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));

            var vm = Loopback.Service<SettingsViewModel>();
            Assert.True(vm.HasTrustedLaunchTargets);
            // A trusted target skips the confirmation and goes straight to the login prompt.
            // Cancelling that prompt still gives a non-null result.
            var second = launch.HandleAsync([link], window);
            Loopback.Press(Loopback.Dialog<LoginPromptViewModel>(window).Dialog, primary: false);
            Assert.NotNull(Loopback.Await(second));
            vm.ClearTrustedLaunchTargetsCommand.Execute().Subscribe();
            Assert.False(vm.HasTrustedLaunchTargets);

            // Turning the setting on writes a desktop entry that declares the ssh scheme handler,
            // and turning it off removes the file. Both steps are awaited by polling the file.
            Settings.RegisterProtocolHandlers = true;
            Loopback.WaitUntil(() => File.Exists(ExternalLaunch.DesktopEntry));
            Assert.Contains("x-scheme-handler/ssh", File.ReadAllText(ExternalLaunch.DesktopEntry));
            Settings.RegisterProtocolHandlers = false;
            Loopback.WaitUntil(() => !File.Exists(ExternalLaunch.DesktopEntry));
        }
        finally
        {
            (Settings.AllowExternalLaunch, Settings.RegisterProtocolHandlers) = (false, false);
        }
    }

    [AvaloniaFact]
    public void A_changed_host_key_reaches_the_webhook_and_the_app_and_a_refused_webhook_is_only_logged()
    {
        var window = Loopback.MainWindow();
        // The HttpListener on a free local port receives the webhook call.
        var port = HostKeyAndAuthTests.FreePort();
        using var listener = new HttpListener { Prefixes = { $"http://127.0.0.1:{port}/hook/" } };
        listener.Start();
        // The listener starts waiting for a request before any alert fires, so the first request
        // is captured.
        var received = listener.GetContextAsync();
        (Settings.AlertWebhookEnabled, Settings.AlertWebhookUrl, Settings.AlertInApp) = (true, $"http://127.0.0.1:{port}/hook/", true);
        var known = Loopback.Service<IKnownHostStore>();
        try
        {
            Loopback.Connect(window, Loopback.Profile());
            known.Trust(known.Find(Loopback.Host, Loopback.Port)! with { Fingerprint = "SHA256:older" });
            Settings.BlockOnHostKeyChange = true;
            var connecting = window.ViewModel().Connect(Loopback.Profile());
            // This uses the same changed-key setup as the audit test. Blocking the changed key
            // must send an alert whose body holds the old fingerprint.
            Loopback.WaitUntil(() => received.IsCompleted);
            using (var body = new StreamReader(received.Result.Request.InputStream))
                Assert.Contains("SHA256:older", body.ReadToEnd());
            // Closing the response completes the request for the sender.
            received.Result.Response.Close();
            Loopback.WaitUntil(() => window.ViewModel().Toasts.Toasts.Any(t => t.Message.Contains("Changed key blocked")));

            // A second free port with no listener makes the webhook call fail. The failure must
            // reach errors.log under SecurityAlerts while the window stays open.
            Settings.AlertWebhookUrl = $"http://127.0.0.1:{HostKeyAndAuthTests.FreePort()}/refused";
            // Recording a problem directly raises an alert without another connect.
            Loopback.Service<IAuditLogService>().Record("HostKey", "Test alert", null, "refused webhook", isProblem: true);
            Loopback.WaitUntil(() => File.Exists(Path.Combine(AppPaths.LogDirectory, "errors.log"))
                && File.ReadAllText(Path.Combine(AppPaths.LogDirectory, "errors.log")).Contains("SecurityAlerts"));
            Assert.True(window.IsVisible);
        }
        finally
        {
            (Settings.AlertWebhookEnabled, Settings.BlockOnHostKeyChange) = (false, false);
        }
    }
}
