/*
 * Settings page code-behind whose two click handlers each get a service from the app's service
 * provider, wrap it in a view model and open that model's window. A handler returns quietly when
 * the app, its provider or the needed service is missing. Loading starts only after the window is
 * shown.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.ViewModels;
using VelaShell.Services;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Core.Data;
using VelaShell.Core.Recording;

namespace VelaShell.Views.Settings;

public partial class SecurityAuditPage : UserControl
{
    public SecurityAuditPage()
    {
        InitializeComponent();
    }

    private void OpenRecordingPlayer_Click(object? sender, RoutedEventArgs e)
    {
        if (Avalonia.Application.Current is not App app || app.Services == null)
            return;

        var store = app.Services.GetService<ISessionRecordingStore>();
        if (store == null) return;

        // Only the store is required; the settings service passed here may be null.
        var vm = new RecordingPlayerViewModel(store, app.Services.GetService<ISettingsService>());
        var win = new RecordingPlayerView { DataContext = vm };

        // The new window is owned by the page's window when there is one; otherwise it opens on
        // its own.
        if (TopLevel.GetTopLevel(this) is Window owner)
            win.Show(owner);
        else
            win.Show();

        vm.InitializeAsync();
    }

    private void OpenAuditLog_Click(object? sender, RoutedEventArgs e)
    {
        if (Avalonia.Application.Current is not App app || app.Services == null)
            return;

        var svc = app.Services.GetService<IAuditLogService>();
        if (svc == null) return;

        var vm = new AuditLogViewModel(svc, app.Services.GetService<ISessionRepository>());
        var win = new AuditLogView { DataContext = vm };

        if (TopLevel.GetTopLevel(this) is Window owner)
            win.Show(owner);
        else
            win.Show();

        // The load runs through FireAndForget, labelled with this handler's name, so the click
        // returns without waiting for it.
        FireAndForget.Run(() => vm.LoadAsync(), nameof(OpenAuditLog_Click));
    }
}
