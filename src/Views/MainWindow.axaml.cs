/*
 * Code-behind for the main window. It applies appearance settings live, remembers the maximized
 * state between runs, and turns toolbar and sidebar actions into dialogs and view model calls.
 * Services are resolved from the running App's provider, and session actions work on the sidebar's
 * current selection. Session editing, delete confirmation and the import passphrase use
 * MessageDialog, while settings, diagnostics, import, export and batch edit open their own
 * windows.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using VelaShell.Core.Models;
using ReactiveUI.Primitives;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Import;
using VelaShell.Core.Resources;
using VelaShell.Presentation.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using VelaShell.Services;
using VelaShell.Services.Ssh;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Stores the image path that was last loaded. ApplyAppearance compares it with the setting so
    /// the bitmap is reloaded only when the path changes.
    /// </summary>
    private string? _backgroundPath;

    public MainWindow()
    {
        InitializeComponent();
        var settings = Services.GetRequiredService<ISettingsService>().Settings;
        // StartWindowState 1 always maximizes, and 0 restores the saved WasMaximized state; any
        // other value starts in the normal state. For example, 0 with WasMaximized true gives
        // Maximized.
        WindowState = settings.StartWindowState == 1 || (settings.StartWindowState == 0 && settings.WasMaximized) ? WindowState.Maximized : WindowState.Normal;
        ApplyAppearance(settings);
        settings.PropertyChanged += OnSettingsChanged;
        // Closing records whether the window ended maximized, for use at the next start. Closed
        // removes the settings handler so the settings object stops calling into a window that is
        // gone.
        Closing += (_, _) => settings.WasMaximized = WindowState == WindowState.Maximized;
        Closed += (_, _) => settings.PropertyChanged -= OnSettingsChanged;
    }

    /// <summary>
    /// Lists the setting names that change the window's look. OnSettingsChanged ignores changes to
    /// any other property.
    /// </summary>
    private static readonly string[] Shown = [nameof(AppSettings.WindowOpacity), nameof(AppSettings.BackgroundImagePath), nameof(AppSettings.BackgroundImageOpacity),
        nameof(AppSettings.ContentBackgroundOpacity), nameof(AppSettings.SidebarPosition), nameof(AppSettings.ThemeMode)];

    private void OnSettingsChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A null property name signals that any property may have changed, so appearance is
        // reapplied in that case too. The sender is cast to AppSettings.
        if (e.PropertyName is null || Shown.Contains(e.PropertyName))
            ApplyAppearance((AppSettings)sender!);
    }

    private MainWindowViewModel? ViewModel => DataContext as MainWindowViewModel;

    private static IServiceProvider Services => ((App)Avalonia.Application.Current!).Services!;

    private void TunnelHelp_Click(object? sender, RoutedEventArgs e) =>
        new TunnelHelpDialog().ShowDialog(this);

    private void Settings_Click(object? sender, RoutedEventArgs e) => OpenSettings("Settings_Options");

    private void ProxySettings_Click(object? sender, RoutedEventArgs e) => OpenSettings("SetProxy_Title");

    /// <summary>Opens the settings window at the page of <paramref name="pageKey"/>.</summary>
    public SettingsWindow OpenSettings(string pageKey)
    {
        var settings = Services.GetRequiredService<SettingsViewModel>();
        settings.Reload();
        var window = new SettingsWindow(settings, pageKey);
        window.Show(this);
        return window;
    }

    /// <summary>The settings that show on the main window: opacity, background image, sidebar side.</summary>
    private void ApplyAppearance(AppSettings settings)
    {
        // Opacity is clamped to 10–100 percent before scaling. For example, a stored 5 gives 0.10
        // and a stored 85 gives 0.85.
        Opacity = Math.Clamp(settings.WindowOpacity, 10, 100) / 100.0;
        // The assignment inside File.Exists stores the new path even when the file is missing. A
        // missing file is therefore not checked again until the setting changes. LoadBitmap can
        // still return null.
        if (_backgroundPath != settings.BackgroundImagePath)
            BackgroundImage.Source = File.Exists(_backgroundPath = settings.BackgroundImagePath) ? LoadBitmap(_backgroundPath) : null;
        BackgroundImage.Opacity = settings.BackgroundImageOpacity / 100.0;
        // For each brush key, the window's own override is removed first so FindResource returns
        // the inherited theme brush. When an image is shown, a copy of that colour at the content
        // opacity is put back, so 60 becomes 0.6. Without an image, the theme brush applies
        // unchanged.
        foreach (var key in (string[])["VelaBgSidebar", "VelaBgDockDocument", "VelaBgPrimary"])
        {
            Resources.Remove(key);
            if (BackgroundImage.Source is not null && this.FindResource(key) is ISolidColorBrush brush)
                Resources[key] = new SolidColorBrush(brush.Color, settings.ContentBackgroundOpacity / 100.0);
        }
        // SidebarPosition 1 puts the sidebar in a 240-wide right column, and any other value puts
        // it on the left. The chained comparison places the sidebar in column 1 exactly when it is
        // on the right and every other child in the opposite column.
        var right = settings.SidebarPosition == 1;
        BodyGrid.ColumnDefinitions = new ColumnDefinitions(right ? "*,240" : "240,*");
        foreach (var child in BodyGrid.Children)
            Grid.SetColumn(child, child == SidebarPane == right ? 1 : 0);
    }

    private static Bitmap? LoadBitmap(string path)
    {
        try
        {
            // IO, argument and invalid-operation failures are logged and give null, so a broken
            // image file leaves the background empty instead of throwing.
            return new Bitmap(path);
        }
        catch (Exception ex) when (ex is IOException or ArgumentException or InvalidOperationException)
        {
            FireAndForget.Log(nameof(LoadBitmap), ex);
            return null;
        }
    }

    private void SessionList_DoubleTapped(object? sender, TappedEventArgs e) => Connect_Click(sender, e);

    private void Connect_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel is not { } vm)
            return;
        // Every selected profile is connected, one after another, in selection order.
        foreach (var profile in vm.Sidebar.Selected)
            vm.Connect(profile);
    }

    private void OpenSftp_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel is not { } vm)
            return;
        foreach (var profile in vm.Sidebar.Selected)
            vm.OpenSftp(profile);
    }

    /// <summary>Two selected sessions side by side; one selected session opens twice.</summary>
    private void OpenDualSftp_Click(object? sender, RoutedEventArgs e)
    {
        // With a single selection, the first and last items are the same profile. With more than
        // two, only the first and last are used.
        if (ViewModel is { Sidebar.Selected: { Count: > 0 } selected } vm)
            vm.OpenDualSftp(selected[0], selected[^1]);
    }

    private void Diagnose_Click(object? sender, RoutedEventArgs e)
    {
        // Only the first selected profile is diagnosed, and the result appears in a modeless
        // window owned by this one.
        if (ViewModel?.Sidebar.Selected.FirstOrDefault() is not { } profile)
            return;
        new ConnectionDiagnosticsView
        {
            DataContext = new ConnectionDiagnosticsViewModel(profile, Services.GetRequiredService<SshConnector>())
        }.Show(this);
    }

    /// <summary>Opens the import dialog; an encrypted export file asks for its passphrase over it.</summary>
    private void Import_Click(object? sender, RoutedEventArgs e)
    {
        var dialog = new SessionImportView();
        // The dialog is created before its view model so the passphrase callback can use it as the
        // owner of the prompt.
        dialog.DataContext = new SessionImportViewModel(Services.GetRequiredService<ISessionRepository>(), () => AskPassphraseAsync(dialog));
        dialog.ShowDialog(this);
    }

    private void NewSession_Click(object? sender, RoutedEventArgs e) => FireAndForget.Run(() => EditSessionAsync(null), nameof(NewSession_Click));

    private void Edit_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.Sidebar.Selected.FirstOrDefault() is { } profile)
            FireAndForget.Run(() => EditSessionAsync(profile), nameof(Edit_Click));
    }

    /// <summary>The new or edit session dialog; it stays open until the session is valid or the user cancels.</summary>
    public async Task<SessionProfile?> EditSessionAsync(SessionProfile? profile)
    {
        var vm = new ProfileDialogViewModel(profile, Services.GetRequiredService<ISessionRepository>(), Services.GetRequiredService<ISharedCredentialStore>());
        var view = new ProfileDialogView { DataContext = vm };
        // The dialog reopens with the same view model after every Save for which vm.Save returns
        // null, so the user's entries are kept. Cancel or closing returns null.
        while (await MessageDialog.ShowCustomAsync(this, Strings.Get(profile is null ? "Sidebar_NewSession" : "Sidebar_Edit"), view,
                   Strings.Get("Save"), Strings.Get("Cancel"), customIsPrimary: true))
        {
            ((Decorator)view.Parent!).Child = null;
            if (vm.Save() is { } saved)
                return saved;
        }
        return null;
    }

    private void Export_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.Sidebar.Selected is not { Count: > 0 } sessions)
            return;
        var dialog = new SessionExportView();
        // The save callback suggests a file name and extension from the format name in lower case.
        // It returns null when the picker is cancelled or the chosen file has no local path.
        var vm = new SessionExportViewModel(sessions, async format =>
            (await dialog.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = Strings.Get("SessExport_Title"),
                SuggestedFileName = "velashell-sessions." + format.ToString().ToLowerInvariant(),
                DefaultExtension = format.ToString().ToLowerInvariant()
            }))?.TryGetLocalPath());
        vm.Exported += _ => dialog.PostClose(true);
        dialog.DataContext = vm;
        dialog.ShowDialog(this);
    }

    private void BatchEdit_Click(object? sender, RoutedEventArgs e)
    {
        if (ViewModel?.Sidebar.Selected is not { Count: > 0 } sessions)
            return;
        var dialog = new SessionBatchEditView();
        var vm = new SessionBatchEditViewModel(sessions, Services.GetRequiredService<ISessionRepository>(), Services.GetRequiredService<ISharedCredentialStore>());
        // Both commands close the dialog when they run, but only Apply closes it with true.
        vm.ApplyCommand.Subscribe(_ => dialog.PostClose(true));
        vm.CancelCommand.Subscribe(_ => dialog.PostClose());
        dialog.DataContext = vm;
        dialog.ShowDialog(this);
    }

    private void Delete_Click(object? sender, RoutedEventArgs e) =>
        FireAndForget.Run(async () =>
        {
            if (ViewModel?.Sidebar.Selected is not { Count: > 0 } sessions)
                return;
            if (await MessageDialog.ConfirmAsync(this, Strings.Get("Delete"),
                    Strings.Format("Sidebar_DeleteConfirm", string.Join(", ", sessions.Select(s => s.DisplayName))),
                    Strings.Get("Delete"), Strings.Get("Cancel"), MessageDialogKind.Warning, destructive: true))
                Services.GetRequiredService<ISessionRepository>().Delete(sessions.Select(s => s.Id));
        }, nameof(Delete_Click));

    /// <summary>
    /// Returns the text box's text on Unlock, which may be empty or null. Cancel or closing returns
    /// null.
    /// </summary>
    private static async Task<string?> AskPassphraseAsync(Window owner)
    {
        var box = new TextBox { PasswordChar = '•', PlaceholderText = Strings.Get("SessExport_Passphrase") };
        var content = new StackPanel { Spacing = 8, Children = { new TextBlock { Text = Strings.Get("XImport_PassphrasePrompt") }, box } };
        return await MessageDialog.ShowCustomAsync(owner, Strings.Get("SessExport_Passphrase"), content, Strings.Get("XImport_Unlock"), Strings.Get("Cancel"), customIsPrimary: true)
            ? box.Text
            : null;
    }
}
