/*
 * Code-behind for a settings page whose link buttons open their Tag URL in the system's default
 * handler.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class AboutPage : UserControl
{
    public AboutPage()
    {
        InitializeComponent();
    }

    private void OnOpenLink(object? sender, RoutedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            // Only an absolute http or https URL in a button's string Tag is launched; other
            // senders, tags or schemes like file silently do nothing.
            if (sender is not Button { Tag: string url } ||
                !Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
                uri.Scheme is not ("http" or "https"))
            {
                return;
            }

            // Null when the page isn't attached to a window, so nothing opens.
            var topLevel = TopLevel.GetTopLevel(this);
            if (topLevel is not null)
            {
                await topLevel.Launcher.LaunchUriAsync(uri);
            }
        }, nameof(OnOpenLink));
    }
}
