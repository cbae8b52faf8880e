/*
 * Settings page whose import, delete and copy-public-key click handlers each hand an async method
 * to FireAndForget.Run, labelled with the handler's name, so the click event returns at once. The
 * delete and copy handlers pass the clicked control (sender) on to their async methods.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Services;
using VelaShell.Core.Ssh;
using VelaShell.Localization;
using VelaShell.Services;
using VelaShell.ViewModels;
using VelaShell.Views.Settings;

namespace VelaShell.Views.Settings;

public partial class KeyManagementPage : UserControl
{
    public KeyManagementPage()
    {
        // Loads the page's XAML layout, which has to happen before any named controls from the
        // markup are used.
        InitializeComponent();
    }

    // MARK: - Import / Generate

    private void ImportKey_Click(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(ImportKeyAsync, "ImportKey_Click");

    // MARK: - Delete

    private void DeleteKey_Click(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => DeleteKeyAsync(sender), "DeleteKey_Click");

    // MARK: - Copy public key

    private void CopyPublicKey_Click(object? sender, RoutedEventArgs e)
        => FireAndForget.Run(() => CopyPublicKeyAsync(sender), "CopyPublicKey_Click");
}
