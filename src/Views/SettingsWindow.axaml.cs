/*
 * Hosts the settings window: a side list of page entries and a host for the chosen page, all on
 * one SettingsViewModel. A page is built the first time its entry is selected and is reused
 * afterwards, so its state survives switching away. Some pages get a sub-view-model as
 * DataContext; the rest inherit the window's.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using VelaShell.Core.Resources;
using VelaShell.ViewModels;
using VelaShell.Views.Settings;

namespace VelaShell.Views;

/// <summary>One entry of the settings window: its title key and the page it shows.</summary>
public sealed record SettingsPageEntry(string Key, Func<SettingsViewModel, Control> CreatePage)
{
    public string Title => Strings.Get(Key);
}

/// <summary>The settings window: the list of pages at the side, the chosen page beside it, all on one SettingsViewModel.</summary>
public partial class SettingsWindow : Window
{
    /// <summary>
    /// The order here is the order of the side list. Two pages are wrapped in a ThemeVariantScope
    /// that forces the Light variant whatever the app theme is.
    /// </summary>
    public static readonly IReadOnlyList<SettingsPageEntry> Pages =
    [
        new("Settings_Options", _ => new ThemeVariantScope { RequestedThemeVariant = ThemeVariant.Light, Child = new SettingsOptionsPage() }),
        new("SetAppear_Title", _ => new AppearanceSettingsPage()),
        new("Settings_Terminal", _ => new TerminalSettingsPage()),
        new("SetTransfer_Title", _ => new TransferSettingsPage()),
        new("SetProxy_Title", vm => new ProxySettingsPage { DataContext = vm.Proxy }),
        new("SetKeys_Title", _ => new KeyManagementPage()),
        new("SetCred_Title", _ => new SharedCredentialsPage()),
        new("SetSecurity_Title", _ => new SecurityAuditPage()),
        new("Settings_QuickCommands", _ => new ThemeVariantScope { RequestedThemeVariant = ThemeVariant.Light, Child = new SettingsQuickCommandsPage() }),
        new("XServer_PanelTitle", vm => new XServerSettingsPage { DataContext = vm.XServer }),
        new("SetSync_Title", _ => new SyncPage()),
        new("SetAbout_Title", vm => new AboutPage { DataContext = vm.About })
    ];

    /// <summary>
    /// Holds each page built in this window, so each entry's CreatePage runs at most once per
    /// window.
    /// </summary>
    private readonly Dictionary<SettingsPageEntry, Control> _created = [];

    public SettingsWindow()
    {
        InitializeComponent();
        WindowChrome.Apply(this, WindowChromeKind.Dialog);
        PageList.ItemsSource = Pages;
    }

    /// <summary>
    /// DataContext must be set before SelectedItem, because the selection handler returns without
    /// showing a page while DataContext is not a SettingsViewModel. First throws when no entry has
    /// pageKey.
    /// </summary>
    public SettingsWindow(SettingsViewModel viewModel, string pageKey = "Settings_Options") : this()
    {
        DataContext = viewModel;
        PageList.SelectedItem = Pages.First(p => p.Key == pageKey);
    }

    /// <summary>The page shown now.</summary>
    public Control? Page => PageHost.Content as Control;

    private void PageList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // With no entry selected or no view model, the host keeps its current content.
        if (PageList.SelectedItem is not SettingsPageEntry entry || DataContext is not SettingsViewModel vm)
            return;
        if (!_created.TryGetValue(entry, out var page))
            _created[entry] = page = entry.CreatePage(vm);
        PageHost.Content = page;
    }

    private void Close_Click(object? sender, RoutedEventArgs e) => this.PostClose();

    private void Header_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only the left button starts a window drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            this.BeginWindowMoveDrag(e);
    }
}
