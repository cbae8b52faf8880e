/*
 * Builds the create, edit and delete dialogs of the shared credentials page in code and passes the
 * results to SharedCredentialsViewModel. The editor fills a form from the stored credential and
 * shows the fields for password or key authentication. On save it hands over a new
 * SharedCredential that keeps the original Id. Nothing is saved when the dialog is cancelled.
 */
using Avalonia.Controls;
using VelaShell.Core.Credentials;
using VelaShell.Core.Resources;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class SharedCredentialsPage
{
    private SharedCredentialsViewModel? Credentials => (DataContext as SettingsViewModel)?.SharedCredentials;

    /// <summary>The credential editor: name, user name, password or key file with its passphrase. Null creates one.</summary>
    private async Task EditAsync(SharedCredentialRow? row)
    {
        if (Credentials is not { } credentials || TopLevel.GetTopLevel(this) is not Window owner)
            return;
        // The stored credential found by the row's Id is used first, then the row's own copy; a
        // null row gives an empty new credential, whose Id is then the one saved.
        var credential = (row is null ? null : credentials.Find(row.Credential.Id)) ?? row?.Credential ?? new SharedCredential();
        var name = new TextBox { Name = "CredentialName", Text = credential.Name, PlaceholderText = Strings.Get("Name") };
        var username = new TextBox { Name = "CredentialUsername", Text = credential.Username, PlaceholderText = Strings.Get("Username") };
        var kind = new ComboBox { Name = "CredentialKind", HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            ItemsSource = new[] { Strings.Get("Profile_PasswordAuth"), Strings.Get("Profile_KeyAuth") }, SelectedIndex = credential.IsKey ? 1 : 0 };
        var password = new TextBox { Name = "CredentialPassword", PasswordChar = '•', Text = credential.Password, PlaceholderText = Strings.Get("Password") };
        var keyFile = new TextBox { Name = "CredentialKeyFile", Text = credential.PrivateKeyPath, PlaceholderText = Strings.Get("Profile_PrivateKeyFile") };
        var passphrase = new TextBox { Name = "CredentialPassphrase", PasswordChar = '•', Text = credential.PrivateKeyPassphrase, PlaceholderText = Strings.Get("Profile_PassphraseOptional") };
        // Index 0 is password authentication and index 1 is key authentication, so only the
        // password box or the key file and passphrase boxes are visible.
        void ShowKind() => (password.IsVisible, keyFile.IsVisible, passphrase.IsVisible) = (kind.SelectedIndex == 0, kind.SelectedIndex == 1, kind.SelectedIndex == 1);
        kind.SelectionChanged += (_, _) => ShowKind();
        // This call sets the first visibility; the handler above only runs on later changes.
        ShowKind();
        var form = new StackPanel { Spacing = 8, Children = { name, username, kind, password, keyFile, passphrase } };
        // Cancelling, or leaving the name blank or whitespace, drops every edit.
        if (!await MessageDialog.ShowCustomAsync(owner, Strings.Get(row is null ? "SetCred_New" : "SetCred_Edit"), form, Strings.Get("Save"), Strings.Get("Cancel"), customIsPrimary: true)
            || string.IsNullOrWhiteSpace(name.Text))
            return;
        var isKey = kind.SelectedIndex == 1;
        // The fields of the kind not chosen are set to null, so a saved credential never holds
        // both a password and a key. The name is trimmed, and a null user name becomes "".
        credentials.Save(new SharedCredential
        {
            Id = credential.Id, Name = name.Text.Trim(), Username = username.Text?.Trim() ?? "",
            Password = isKey ? null : password.Text, PrivateKeyPath = isKey ? keyFile.Text : null, PrivateKeyPassphrase = isKey ? passphrase.Text : null
        });
    }

    private async Task DeleteAsync(SharedCredentialRow? row)
    {
        if (row is null || Credentials is not { } credentials || TopLevel.GetTopLevel(this) is not Window owner)
            return;
        // The confirmation shows the row's usage count, so the user sees how many uses the
        // credential has before deleting it.
        if (await MessageDialog.ConfirmAsync(owner, Strings.Get("SetCred_Delete"), Strings.Format("SetCred_DeleteConfirm", row.Name, row.UsageCount),
                Strings.Get("Delete"), Strings.Get("Cancel"), MessageDialogKind.Warning, destructive: true))
            credentials.Delete(row);
    }
}
