/*
 * Asks, on the UI thread, whether a shared credential may be used, with a warning yes/no dialog
 * over the main window. It answers false when there is no main window or the user picks No.
 */
using Avalonia;
using Avalonia.Threading;
using VelaShell.Core.Resources;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;

namespace VelaShell.Views;

/// <summary>Asks about a shared credential with a yes/no dialog over the main window.</summary>
public sealed class DialogSharedCredentialPrompt : ISharedCredentialPrompt
{
    /// <summary>
    /// The message key is chosen by the reason: RecentFailure selects the recent-failure text and
    /// any other reason selects the cross-consumer text. Both are formatted with the credential
    /// name and its usage count.
    /// </summary>
    public Task<bool> ConfirmAsync(SharedCredentialPromptContext context) =>
        Dispatcher.UIThread.InvokeAsync(async () =>
            (Application.Current as App)?.MainWindow is { } owner
            && await MessageDialog.ConfirmAsync(owner, Strings.Get("SharedPrompt_Title"),
                Strings.Format(context.Reason == SharedCredentialPromptReason.RecentFailure ? "SharedPrompt_RecentFailure" : "SharedPrompt_CrossConsumer",
                    context.CredentialName, context.UsageCount),
                Strings.Get("Yes"), Strings.Get("No"), MessageDialogKind.Warning));
}
