/*
 * Checks session import from an ssh config and from an encrypted export, export to JSON with
 * secrets and to CSV without them, and batch editing of port and user. Each test first empties the
 * shared repository, then builds sessions with Saved and input files with TempFile. Results are
 * checked through the repository or through a fresh JsonSessionRepository reading the same file.
 */
using System.Windows.Input;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Import;
using VelaShell.Core.Models;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class SessionFilesTests
{
    /// <summary>
    /// The repository is fetched from the service provider on every read.
    /// </summary>
    private static ISessionRepository Repository => Loopback.Service<ISessionRepository>();

    private static SessionProfile Saved(string name, string host, string user = "deploy", string? password = null)
    {
        // The session is saved at once, and the same object is returned for later ids and exports.
        var session = new SessionProfile { Name = name, Host = host, Username = user, Password = password };
        Repository.Save([session]);
        return session;
    }

    private static string TempFile(string name, string text = "")
    {
        // Each call gets its own temp subdirectory, so two files both named config never collide.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        File.WriteAllText(path, text);
        return path;
    }

    [AvaloniaFact]
    public void Importing_an_ssh_config_marks_the_saved_host_as_a_conflict_skips_it_and_without_skipping_replaces_it_by_one_found_host()
    {
        var window = Loopback.MainWindow();
        Repository.Delete(Repository.GetAll().Select(s => s.Id));
        Saved("web", "web.example.test");
        var config = TempFile("config", """
            Host web
                HostName web.example.test
                User deploy
            Host db
                HostName 10.1.2.3
                Port 2200
                User postgres
                IdentityFile ~/.ssh/id_ed25519
            Host bastion-*
                User nobody
            Host jumped
                HostName inner.example.test
                ProxyJump db
            """);
        // The passphrase callback returns null because this config is not encrypted. The config
        // path becomes Sources[0], the source examined below.
        var vm = new SessionImportViewModel(Repository, () => Task.FromResult<string?>(null), config);
        var dialog = new SessionImportView { DataContext = vm };
        // The task completes with the outcome once the import closes the dialog.
        var closed = dialog.ShowDialog<SessionImportOutcome?>(window);
        Loopback.WaitUntil(() => vm.Sources[0].HasCandidates);

        var candidates = vm.Sources[0].Candidates;
        // The bastion-* pattern gives no candidate. The web candidate matches the saved
        // web.example.test session for deploy.
        Assert.Equal(["web", "db", "jumped"], candidates.Select(c => c.Title));
        Assert.True(candidates[0].IsConflict);
        Assert.False(candidates[0].IsToggleable);
        // The conflicting web entry is unchecked and cannot be toggled, so two of the three
        // candidates are checked.
        Assert.Equal(2, vm.CheckedCount);

        Loopback.WaitUntil(() => ((ICommand)vm.ImportCommand).CanExecute(null));
        ((ICommand)vm.ImportCommand).Execute(null);
        var outcome = Loopback.Await(closed)!;
        // The outcome (2, 1) means two imported and one skipped: db and jumped go in and web stays
        // single.
        Assert.Equal(new SessionImportOutcome(2, 1), outcome);
        var db = Repository.GetAll().Single(s => s.Name == "db");
        // IdentityFile selects key authentication, and ProxyJump db links jumped to the imported
        // db session by its id.
        Assert.Equal((2200, "postgres", AuthMethod.PrivateKey), (db.Port, db.Username, db.AuthMethod));
        Assert.Equal(db.Id, Repository.GetAll().Single(s => s.Name == "jumped").JumpHostId);
        Assert.Single(Repository.GetAll(), s => s.Name == "web");

        var twoHosts = TempFile("config", """
            Host alpha
                HostName web.example.test
                User deploy
            Host beta
                HostName web.example.test
                User deploy
            """);
        var replacing = new SessionImportViewModel(Repository, () => Task.FromResult<string?>(null), twoHosts);
        closed = new SessionImportView { DataContext = replacing }.ShowDialog<SessionImportOutcome?>(window);
        Loopback.WaitUntil(() => replacing.Sources[0].HasCandidates);
        // With skipping off and every candidate selected, alpha and beta both point at the saved
        // web host. Afterwards only alpha and beta remain for that host.
        replacing.SkipExisting = false;
        ((ICommand)replacing.SelectAllCommand).Execute(null);
        Loopback.WaitUntil(() => ((ICommand)replacing.ImportCommand).CanExecute(null));
        ((ICommand)replacing.ImportCommand).Execute(null);
        Loopback.Await(closed);
        Assert.Equal(["alpha", "beta"], Repository.GetAll().Where(s => s.Host == "web.example.test").Select(s => s.Name).Order());
    }

    [AvaloniaFact]
    public void Sessions_exported_with_secrets_come_back_with_the_passphrase_and_csv_holds_no_secret()
    {
        Loopback.MainWindow();
        Repository.Delete(Repository.GetAll().Select(s => s.Id));
        var sessions = new[] { Saved("one", "one.example.test", password: "pw-one"), Saved("two", "two.example.test", password: "pw-two") };
        var json = TempFile("export.json");
        // A confirmation one letter short of the passphrase sets PassphraseError and disables
        // export.
        var export = new SessionExportViewModel(sessions, _ => Task.FromResult<string?>(json)) { IncludeSecrets = true, Passphrase = "correct horse", PassphraseConfirm = "correct hors" };
        Assert.NotNull(export.PassphraseError);
        Assert.False(export.CanExport);
        export.PassphraseConfirm = "correct horse";
        string? exported = null;
        export.Exported += path => exported = path;
        Loopback.Await(export.ExportAsync());
        Assert.Equal(json, exported);
        // The password text does not appear in the file, even though secrets are included.
        Assert.DoesNotContain("pw-one", File.ReadAllText(json));

        Repository.Delete(sessions.Select(s => s.Id));
        // An empty default source file means only the added export is read. A wrong passphrase
        // only raises a warning.
        var wrong = new SessionImportViewModel(Repository, () => Task.FromResult<string?>("wrong passphrase"), TempFile("none"));
        wrong.AddCustomSource(json);
        Loopback.WaitUntil(() => wrong.HasWarning);
        var import = new SessionImportViewModel(Repository, () => Task.FromResult<string?>("correct horse"), TempFile("none"));
        import.AddCustomSource(json);
        Loopback.WaitUntil(() => ((ICommand)import.ImportCommand).CanExecute(null));
        ((ICommand)import.ImportCommand).Execute(null);
        // Passwords come back only through the import that uses the right passphrase.
        Assert.Equal(["pw-one", "pw-two"], Repository.GetAll().OrderBy(s => s.Name).Select(s => s.Password));

        var csv = TempFile("export.csv");
        var toCsv = new SessionExportViewModel(sessions, _ => Task.FromResult<string?>(csv));
        ((ICommand)toCsv.SelectFormatCommand).Execute(SessionFileFormat.Csv);
        Loopback.Await(toCsv.ExportAsync());
        var lines = File.ReadAllLines(csv);
        Assert.Equal("Name,Group,Host,Port,Username,AuthMethod,PrivateKeyPath", lines[0]);
        // Group and key path are empty fields, and port 22 comes from a session saved without a
        // port.
        Assert.Equal("one,,one.example.test,22,deploy,Password,", lines[1]);
        Assert.DoesNotContain("pw-", File.ReadAllText(csv));
    }

    [AvaloniaFact]
    public void Batch_edit_writes_port_and_user_of_every_selected_session_and_refuses_port_zero()
    {
        Loopback.MainWindow();
        Repository.Delete(Repository.GetAll().Select(s => s.Id));
        var sessions = new[] { Saved("a", "a.example.test"), Saved("b", "b.example.test") };
        var vm = new SessionBatchEditViewModel(sessions, Repository, Loopback.Service<ISharedCredentialStore>());
        // Nothing is marked for change yet, so Apply is disabled.
        Assert.False(((ICommand)vm.ApplyCommand).CanExecute(null));

        vm.ChangePort = true;
        // Port 0 gets a validation message and keeps Apply disabled.
        vm.Port = 0;
        Assert.NotEmpty(vm.ValidationError);
        Assert.False(((ICommand)vm.ApplyCommand).CanExecute(null));
        vm.Port = 2022;
        vm.ChangeUsername = true;
        vm.Username = "ops";
        // CanExecute is polled because it can update after the properties change.
        Loopback.WaitUntil(() => ((ICommand)vm.ApplyCommand).CanExecute(null));
        ((ICommand)vm.ApplyCommand).Execute(null);

        // A new repository over the same file shows that both sessions were written with the new
        // port and user.
        var restarted = new JsonSessionRepository(AppPaths.FileIn("sessions.json"));
        Assert.All(restarted.GetAll(), s => Assert.Equal((2022, "ops"), (s.Port, s.Username)));
        Assert.Equal(2, restarted.GetAll().Count);
    }
}
