/*
 * Status bar control whose click handler passes the opening of a fixed external address to a
 * helper.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.Services;

namespace VelaShell.Views;

public partial class StatusBarView : UserControl
{
    private const string IssuesUrl = "https://github.com/example-owner/VelaShell/issues";

    public StatusBarView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Not awaited here; the async open is passed as a delegate, along with this handler's name.
    /// </summary>
    private void Issues_Click(object? sender, RoutedEventArgs e) =>
        FireAndForget.Run(() => FireAndForget.OpenExternalAsync(IssuesUrl), nameof(Issues_Click));
}
