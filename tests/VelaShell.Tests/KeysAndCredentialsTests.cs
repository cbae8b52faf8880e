/*
 * Headless tests for the key manager and shared credentials in the settings window. They generate
 * and import keys and use them for real logins against the loopback server. A shared credential is
 * followed through its usage count, the prompts shown when several sessions use it or it recently
 * failed, an edit, a missing secret and deletion. Each test removes the keys, sessions and
 * authorized_keys lines it added.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;
using VelaShell.Views;
using VelaShell.Views.Settings;

namespace VelaShell.Tests;

public class KeysAndCredentialsTests
{
    private static SettingsWindow OpenAt(MainWindow window, string pageKey)
    {
        var settings = window.OpenSettings(pageKey);
        // Runs queued UI work so the chosen settings page is built before the test reads or clicks
        // it.
        Dispatcher.UIThread.RunJobs();
        return settings;
    }

    [AvaloniaFact]
    public void Keys_of_every_algorithm_are_generated_listed_and_searched_and_the_ed25519_one_logs_in_as_the_default_key()
    {
        Loopback.MainWindow();
        var keys = Loopback.Service<SettingsViewModel>().KeyManagement;
        var before = keys.FilteredKeys.Count;
        // Generates one key for each of the five algorithm choices. The sorted key types below
        // show which five are expected.
        for (var algorithm = 0; algorithm < 5; algorithm++)
        {
            keys.SelectedAlgorithmIndex = algorithm;
            keys.GenerateKeyCommand.Execute().Subscribe();
        }
        // Generated keys carry a comment ending in "@velashell", which tells them apart from keys
        // that existed before the test.
        var made = keys.FilteredKeys.Where(k => k.PublicKey.EndsWith("@velashell")).ToList();
        Assert.Equal(before + 5, keys.FilteredKeys.Count);
        Assert.Equal(["ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "ssh-ed25519", "ssh-rsa"], made.Select(k => k.KeyType).Order());
        // A SHA-256 digest is 32 bytes, which is 43 base64 characters once the padding is dropped.
        Assert.All(made, k => Assert.Matches("^SHA256:[A-Za-z0-9+/]{43}$", k.Fingerprint));
        keys.SearchText = "nistp384";
        Assert.Single(keys.FilteredKeys);
        keys.SearchText = "";

        var ed25519 = made.Single(k => k.KeyType == "ssh-ed25519");
        var authorized = "/home/velatest/.ssh/authorized_keys";
        // The test user's authorized_keys is saved first and written back in the finally block, so
        // the added key does not leak into other tests.
        var original = File.ReadAllText(authorized);
        var settings = Loopback.Service<ISettingsService>().Settings;
        try
        {
            File.AppendAllText(authorized, ed25519.PublicKey + "\n");
            // Here the default key is given by its name in the key manager, not by a file path,
            // and the name must be one of the listed key names.
            settings.DefaultAuthKey = ed25519.Name;
            Assert.Contains(ed25519.Name, keys.KeyNames);
            using var session = Loopback.Await(Loopback.Service<SshConnector>().ConnectAsync(
                Loopback.Profile(AuthMethod.PrivateKey, password: null), null, CancellationToken.None));
            Assert.True(session.Client.IsConnected);
        }
        finally
        {
            File.WriteAllText(authorized, original);
            settings.DefaultAuthKey = null;
            made.ForEach(keys.Delete);
        }
    }

    [AvaloniaFact]
    public void Key_files_import_with_and_without_passphrase_a_non_key_file_adds_nothing_and_delete_asks_first()
    {
        var window = Loopback.MainWindow();
        var settings = OpenAt(window, "SetKeys_Title");
        var keys = ((SettingsViewModel)settings.DataContext!).KeyManagement;
        var before = keys.FilteredKeys.Count;

        Loopback.Await(KeyManagementPage.ImportAsync(settings, keys, Path.Combine(Loopback.Dir, "client_ed25519")));
        // The passphrase-protected import pauses on a prompt, so its task is kept and only awaited
        // after the passphrase has been typed and confirmed.
        var protectedImport = KeyManagementPage.ImportAsync(settings, keys, Path.Combine(Loopback.Dir, "client_ed25519_pass"));
        var ask = Loopback.Message(settings, Strings.Get("SetKeys_PassphrasePrompt"));
        ask.GetVisualDescendants().OfType<TextBox>().Single().Text = "key-pass";
        Loopback.Press(ask, primary: true);
        Loopback.Await(protectedImport);
        Assert.Equal(before + 2, keys.FilteredKeys.Count);

        var notAKey = Path.Combine(TestApp.ConfigHome, "notes.txt");
        File.WriteAllText(notAKey, "just some text");
        // A file that is not a key adds nothing to the list, and the status message names the
        // file.
        Loopback.Await(KeyManagementPage.ImportAsync(settings, keys, notAKey));
        Assert.Equal(before + 2, keys.FilteredKeys.Count);
        Assert.Contains("notes.txt", keys.StatusMessage);

        var imported = keys.FilteredKeys.First(k => k.Name == "client_ed25519");
        Loopback.Click(settings.Page!, "SetKeys_CopyPublicKey", imported);
        Assert.Equal(imported.PublicKey, Loopback.Await(Avalonia.Input.Platform.ClipboardExtensions.TryGetTextAsync(settings.Clipboard!)));
        // Compares the base64 key body of the source .pub file with the second field of the
        // imported public key.
        Assert.StartsWith(File.ReadAllText(Path.Combine(Loopback.Dir, "client_ed25519.pub")).Split(' ')[1], imported.PublicKey.Split(' ')[1]);

        foreach (var key in keys.FilteredKeys.Where(k => k.Name.StartsWith("client_ed25519")).ToList())
        {
            Loopback.Click(settings.Page!, "SetKeys_DeleteKey", key);
            // Deleting asks for confirmation with a message naming the key. Confirming removes the
            // private key file.
            Loopback.Press(Loopback.Message(settings, key.Name), primary: true);
            Assert.False(File.Exists(key.PrivateKeyPath));
        }
        Assert.Equal(before, keys.FilteredKeys.Count);
        settings.Close();
    }

    [AvaloniaFact]
    public void A_shared_credential_counts_its_sessions_asks_across_them_and_after_a_change_and_is_deleted_after_a_confirmation()
    {
        var window = Loopback.MainWindow();
        var settings = OpenAt(window, "SetCred_Title");
        var credentials = ((SettingsViewModel)settings.DataContext!).SharedCredentials;

        Loopback.Click(settings.Page!, "SetCred_New");
        var editor = Loopback.Message(settings, Strings.Get("SetCred_New"));
        TextBox Box(Window dialog, string name) => dialog.GetVisualDescendants().OfType<TextBox>().Single(t => t.Name == name);
        (Box(editor, "CredentialName").Text, Box(editor, "CredentialUsername").Text, Box(editor, "CredentialPassword").Text) = ("team", Loopback.User, Loopback.Password);
        Loopback.Press(editor, primary: true);
        var row = Assert.Single(credentials.Rows, r => r.Name == "team");
        Assert.False(row.IsSecretMissing);

        var repository = Loopback.Service<ISessionRepository>();
        var (first, second) = (Loopback.Profile(password: null), Loopback.Profile(password: null));
        first.Credential = second.Credential = CredentialReference.ForShared(row.Credential.Id);
        repository.Save([first, second]);
        row = credentials.Rows.Single(r => r.Name == "team");
        // Both saved sessions point at the credential, so its usage text counts 2.
        Assert.Equal(Strings.Format("SetCred_UsageCount", 2), row.UsageText);

        Loopback.Connect(window, first);
        var connecting = window.ViewModel().Connect(second);
        // With the credential already in use by the first session, connecting the second asks
        // first. The message names the credential and its 2 sessions.
        Loopback.Press(Loopback.Message(window, Strings.Format("SharedPrompt_CrossConsumer", "team", 2)), primary: true);
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        Loopback.Click(settings.Page!, "SetCred_Edit", credentials.Rows.Single(r => r.Name == "team"));
        var edit = Loopback.Message(settings, Strings.Get("SetCred_Edit"));
        // Opening and saving the editor without changes shows that the credential recorded the
        // second session as its last user.
        Loopback.Press(edit, primary: true);
        Assert.Equal(second.Id, Loopback.Service<ISharedCredentialStore>().Find(row.Credential.Id)!.LastUsedBy);

        var changed = Loopback.Service<ISharedCredentialStore>().Find(row.Credential.Id)!;
        changed.Password = "wrong";
        credentials.Save(changed);
        connecting = window.ViewModel().Connect(second);
        // After a wrong password is saved, the next connect warns of a recent failure. Going on
        // leads to a login prompt, which is cancelled here.
        Loopback.Press(Loopback.Message(window, Strings.Format("SharedPrompt_RecentFailure", "team", 2)), primary: true);
        Loopback.Press(Loopback.Dialog<LoginPromptViewModel>(window).Dialog, primary: false);
        Loopback.WaitUntil(() => connecting.HasError);
        connecting.Retry();
        // The retry warns again. Declining that warning cancels the login with the Login_Cancelled
        // detail.
        Loopback.Press(Loopback.Message(window, Strings.Format("SharedPrompt_RecentFailure", "team", 2)), primary: false);
        Loopback.WaitUntil(() => connecting.HasError);
        Assert.Equal(Strings.Get("Login_Cancelled"), connecting.StatusDetail);

        // A credential whose key file does not exist is flagged as having its secret missing.
        credentials.Save(new SharedCredential { Name = "lost key", Username = "x", PrivateKeyPath = "/nonexistent/key" });
        Assert.True(credentials.Rows.Single(r => r.Name == "lost key").IsSecretMissing);
        Loopback.Click(settings.Page!, "SetCred_Delete", credentials.Rows.Single(r => r.Name == "team"));
        // The delete confirmation names the credential and the 2 sessions still using it.
        Loopback.Press(Loopback.Message(settings, Strings.Format("SetCred_DeleteConfirm", "team", 2)), primary: true);
        Assert.DoesNotContain(credentials.Rows, r => r.Name == "team");
        connecting = window.ViewModel().Connect(first);
        Loopback.WaitUntil(() => connecting.HasError);
        // Runs queued UI work before the status detail is read. A session whose credential was
        // deleted then fails with Profile_CredSourceMissing.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(Strings.Get("Profile_CredSourceMissing"), connecting.StatusDetail);
        repository.Delete([first.Id, second.Id]);
        settings.Close();
    }
}
