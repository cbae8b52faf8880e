/*
 * Runs the key actions of the key management page: importing a key file, deleting a key after
 * confirmation, and copying a public key to the clipboard. Each handler returns quietly when the
 * page has no settings view model or no owning window. Import retries through a passphrase prompt
 * until the view model accepts the key or stops asking. ImportAsync is static so any window that
 * holds a KeyManagementViewModel can use it.
 */
using Avalonia.Controls;
using Avalonia.Input.Platform;
using VelaShell.Core.Resources;
using VelaShell.Core.Ssh;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class KeyManagementPage
{
    private KeyManagementViewModel? Keys => (DataContext as SettingsViewModel)?.KeyManagement;

    private async Task ImportKeyAsync()
    {
        if (Keys is not { } keys || TopLevel.GetTopLevel(this) is not Window owner)
            return;
        if (await FilePickerHelper.OpenFileAsync(owner, Strings.Get("SetKeys_Import")) is not { } path)
            return;
        await ImportAsync(owner, keys, path);
    }

    /// <summary>Imports the file, asking for its passphrase when it is protected.</summary>
    public static async Task ImportAsync(Window owner, KeyManagementViewModel keys, string path)
    {
        string? passphrase = null;
        // The first try passes a null passphrase; the prompt is shown again each time Import fails
        // and reports that a passphrase is needed, so any other failure ends the loop.
        while (!keys.Import(path, passphrase, out var needsPassphrase) && needsPassphrase)
        {
            var box = new TextBox { PasswordChar = '•', PlaceholderText = Strings.Get("Profile_PassphraseOptional") };
            var content = new StackPanel { Spacing = 8, Children = { new TextBlock { Text = Strings.Get("SetKeys_PassphrasePrompt") }, box } };
            if (!await MessageDialog.ShowCustomAsync(owner, Strings.Get("SetKeys_Import"), content, Strings.Get("SetKeys_Import"), Strings.Get("Cancel"), customIsPrimary: true))
                return;
            // An empty box becomes "", so later tries pass a non-null passphrase.
            passphrase = box.Text ?? "";
        }
    }

    private async Task DeleteKeyAsync(object? sender)
    {
        // The clicked control's DataContext is the SshKeyInfo row whose key is deleted.
        if (Keys is not { } keys || (sender as Control)?.DataContext is not SshKeyInfo key || TopLevel.GetTopLevel(this) is not Window owner)
            return;
        if (await MessageDialog.ConfirmAsync(owner, Strings.Get("SetKeys_DeleteKey"), Strings.Format("SetKeys_DeleteConfirm", key.Name),
                Strings.Get("Delete"), Strings.Get("Cancel"), MessageDialogKind.Warning, destructive: true))
            keys.Delete(key);
    }

    private async Task CopyPublicKeyAsync(object? sender)
    {
        if ((sender as Control)?.DataContext is not SshKeyInfo key || TopLevel.GetTopLevel(this)?.Clipboard is not { } clipboard)
            return;
        await clipboard.SetTextAsync(key.PublicKey);
        // The copy still happens without a view model; only the status message needs one.
        if (Keys is { } keys)
            keys.StatusMessage = Strings.Format("SetKeys_Copied", key.Name);
    }
}
