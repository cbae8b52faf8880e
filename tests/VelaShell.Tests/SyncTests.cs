/*
 * Tests syncing sessions and quick commands through the HTTP service at the Gist base address. The
 * first machine uses the app's own services. The second is built from a fresh folder with its own
 * settings, session repository and quick-command store, and points at the same gist id, so data
 * only passes between them through the service. A matching passphrase is required for both pulling
 * and pushing.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using ReactiveUI.Primitives;
using VelaShell.Core.Commands;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Tests;

public class SyncTests
{
    /// <summary>
    /// The base address that both machines' settings point at.
    /// </summary>
    private const string Gist = "http://127.0.0.1:8791";

    /// <summary>
    /// Starts the command and blocks until the view model is no longer busy.
    /// </summary>
    private static void Run(SyncViewModel sync, ReactiveUI.ReactiveCommand<RxVoid, RxVoid> command)
    {
        command.Execute().Subscribe();
        Loopback.WaitUntil(() => !sync.IsBusy);
    }

    /// <summary>A second machine: its own config folder, settings, sessions and quick commands.</summary>
    private static (SyncViewModel Sync, ISessionRepository Sessions, QuickCommandStore Snippets) SecondMachine(string gistId, string passphrase)
    {
        // A separate temporary folder, so the second machine shares no files with the first.
        var folder = Directory.CreateTempSubdirectory("velashell-second-").FullName;
        var settings = JsonSettingsService.Load(Path.Combine(folder, "settings.json"));
        settings.Settings.GistApiBaseUrl = Gist;
        var (sessions, snippets) = (new JsonSessionRepository(Path.Combine(folder, "sessions.json")), new QuickCommandStore(Path.Combine(folder, "quick-commands.json")));
        // Saving stores the second machine's token, passphrase and gist id before any pull.
        var sync = new SyncViewModel(settings, sessions, snippets, null, folder) { Token = "token-1", Passphrase = passphrase, GistId = gistId, DeviceName = "second" };
        Run(sync, sync.SaveCommand);
        return (sync, sessions, snippets);
    }

    private static SyncViewModel FirstMachine()
    {
        Loopback.Service<ISettingsService>().Settings.GistApiBaseUrl = Gist;
        var sync = Loopback.Service<SyncViewModel>();
        (sync.Enabled, sync.Token, sync.Passphrase, sync.GistId, sync.DeviceName) = (true, "token-1", "shared secret", "", "first");
        return sync;
    }

    [AvaloniaFact]
    public void Two_machines_share_sessions_and_quick_commands_both_ways_and_an_old_revision_is_restored_after_a_backup()
    {
        Loopback.MainWindow();
        var sessions = Loopback.Service<ISessionRepository>();
        var session = Loopback.Profile();
        session.Name = "synced " + Guid.NewGuid().ToString("N")[..6];
        sessions.Save([session]);
        var snippets = Loopback.Service<QuickCommandStore>();
        var library = snippets.Load();
        library.Commands.Add(new QuickCommand { Name = "synced command", Category = "sync", CommandText = "uptime" });
        snippets.Save(library);

        var first = FirstMachine();
        Run(first, first.SaveCommand);
        Assert.NotEmpty(first.GistId);
        Assert.Null(first.LastError);
        // After saving, the token and passphrase are stored and the Token field is emptied.
        Assert.True(first.TokenSaved && first.PassphraseSaved && first.Token.Length == 0);

        var (second, secondSessions, secondSnippets) = SecondMachine(first.GistId, "shared secret");
        Run(second, second.PullCommand);
        Assert.Null(second.LastError);
        Assert.Equal(session.Port, secondSessions.Find(session.Id)!.Port);
        Assert.Contains(secondSnippets.Load().Commands, c => c.Name == "synced command");

        // A port changed on the second machine and pushed with SyncNow must appear on the first
        // machine after a pull, as 2200.
        var edited = secondSessions.Find(session.Id)!;
        edited.Port = 2200;
        secondSessions.Save([edited]);
        Run(second, second.SyncNowCommand);
        Run(first, first.PullCommand);
        Assert.Equal(2200, sessions.Find(session.Id)!.Port);

        Run(first, first.RefreshHistoryCommand);
        // The revisions are listed newest first: the second machine's push, then the first
        // machine's original save.
        Assert.Equal(["second", "first"], first.Revisions.Select(r => r.DeviceName));
        // [^1] is the oldest revision. Restoring it brings back the original port, and a backup
        // folder must have been written.
        first.RestoreRevisionCommand.Execute(first.Revisions[^1]).Subscribe();
        Loopback.WaitUntil(() => !first.IsBusy);
        Assert.Equal(session.Port, sessions.Find(session.Id)!.Port);
        Assert.NotEmpty(Directory.GetDirectories(AppPaths.FileIn("backups")));
    }

    [AvaloniaFact]
    public void A_wrong_passphrase_changes_nothing_a_stopped_server_shows_the_error_and_the_page_runs_the_auto_sync()
    {
        var window = Loopback.MainWindow();
        var first = FirstMachine();
        Run(first, first.SaveCommand);
        Assert.Null(first.LastError);
        var (second, secondSessions, _) = SecondMachine(first.GistId, "not the secret");
        // With the wrong passphrase, a pull reports the error and adds no sessions.
        Run(second, second.PullCommand);
        Assert.Equal(Strings.Get("Sync_WrongPassphrase"), second.LastError);
        Assert.Empty(secondSessions.GetAll());
        // A push with the wrong passphrase is also refused, and the first machine can still pull
        // without error, so the stored data was left alone.
        Run(second, second.PushCommand);
        Assert.Equal(Strings.Get("Sync_WrongPassphrase"), second.LastError);
        Run(first, first.PullCommand);
        Assert.Null(first.LastError);

        // A free port with nothing listening, so the sync must fail and set LastError.
        Loopback.Service<ISettingsService>().Settings.GistApiBaseUrl = $"http://127.0.0.1:{HostKeyAndAuthTests.FreePort()}";
        Run(first, first.SyncNowCommand);
        Assert.NotNull(first.LastError);

        Loopback.Service<ISettingsService>().Settings.GistApiBaseUrl = Gist;
        first.AutoSync = true;
        // The current text is captured so that a new sync can be detected by a change in it.
        var before = first.LastSyncText;
        // Waits over a second so the next sync's time text can differ from the captured one.
        Thread.Sleep(1100);
        // Opening the sync settings page with AutoSync on must start a sync by itself.
        var settings = window.OpenSettings("SetSync_Title");
        Dispatcher.UIThread.RunJobs();
        Loopback.WaitUntil(() => !first.IsBusy && first.LastSyncText != before);
        Assert.Null(first.LastError);
        first.AutoSync = false;
        settings.Close();
    }
}
