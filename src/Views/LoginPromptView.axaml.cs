/*
 * Holds the login form control and the prompt that shows it. On the UI thread the form is placed
 * in a custom dialog over the main window, titled with the profile's display name. Connect returns
 * the view model's result, while Cancel, closing the dialog or having no main window returns null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class LoginPromptView : UserControl
{
    public LoginPromptView() => InitializeComponent();
}

/// <summary>Asks for a login with the login prompt over the main window; Cancel answers null.</summary>
public sealed class DialogLoginPrompt : ILoginPrompt
{
    public Task<AuthenticationResult?> AskAsync(SessionProfile profile, string username, string? error) =>
        Dispatcher.UIThread.InvokeAsync(async () =>
        {
            if ((Application.Current as App)?.MainWindow is not { } owner)
                return null;
            var vm = new LoginPromptViewModel(profile, username, error);
            return await MessageDialog.ShowCustomAsync(owner, Strings.Format("Login_Title", profile.DisplayName),
                new LoginPromptView { DataContext = vm }, Strings.Get("Login_Connect"), Strings.Get("Cancel"), customIsPrimary: true)
                ? vm.ToResult()
                : null;
        });
}
