/*
 * Asks the user to confirm disconnecting the given display, with a warning-styled dialog and a
 * destructive disconnect button; it resolves to false without asking when the view has no owning
 * window.
 */
using Avalonia.Controls;
using VelaShell.Core.Resources;

namespace VelaShell.Views;

public partial class XServerPanelView
{
    private Task<bool> ConfirmDisconnectAsync(string display) =>
        TopLevel.GetTopLevel(this) is Window owner
            ? MessageDialog.ConfirmAsync(owner, Strings.Get("XServer_PanelDisconnectTip"), Strings.Format("XServer_DisconnectConfirm", display),
                Strings.Get("XServer_Disconnect"), Strings.Get("Cancel"), MessageDialogKind.Warning, destructive: true)
            : Task.FromResult(false);
}
