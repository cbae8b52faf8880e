/*
 * Answers a host key question by moving to the UI thread and showing the host key dialog modally
 * over the main window, then returning its decision. With no main window the answer is Reject.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using VelaShell.Core.Models;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;

namespace VelaShell.Views;

/// <summary>Asks about a host key with the host key dialog over the main window.</summary>
public sealed class DialogHostKeyPrompt : IHostKeyPrompt
{
    public Task<HostKeyDecision> AskAsync(HostKeyInfo key, KnownHost? known) =>
        Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var dialog = new HostKeyPromptView { DataContext = new HostKeyPromptViewModel(key, known) };
            var owner = (Application.Current as App)?.MainWindow;
            if (owner is null)
                return HostKeyDecision.Reject;
            // A null dialog result also counts as Reject, for example when the window is closed
            // without a choice.
            return await dialog.ShowDialog<HostKeyDecision?>(owner) ?? HostKeyDecision.Reject;
        });
}
