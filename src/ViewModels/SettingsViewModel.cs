/*
 * Exposes the application settings to the settings window. Simple properties map index-based
 * pickers and text boxes onto AppSettings. Child view models for options, proxy, keys, shared
 * credentials and snippets are built in the constructor, while the X server, sync and about pages
 * are received. The Raised table turns a changed AppSettings property into the names here that
 * depend on it, and one PropertyChanged handler raises them, so edits made anywhere to the store
 * show here. Known hosts are read on Reload rather than tracked. TerminalColorSchemes holds the
 * built-in schemes, and ApplyTo writes a scheme's colours and name into the settings at once.
 */
using Avalonia.Data.Converters;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Commands;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Core.Services;
using VelaShell.Presentation.ViewModels;
using VelaShell.Services;
using VelaShell.ViewModels.Settings;

namespace VelaShell.ViewModels;

/// <summary>The settings window's pages, over the settings store; every change is saved by the store.</summary>
public sealed class SettingsViewModel : ReactiveObject
{
    /// <summary>
    /// This is the first font choice, and the value stored when the font box yields null.
    /// </summary>
    private const string DefaultTerminalFont = "Cascadia Mono, DejaVu Sans Mono, Liberation Mono, monospace";

    /// <summary>
    /// Keys are AppSettings property names, and values are the properties here to raise again. A
    /// setting missing from the table raises nothing here, so a new derived property needs an
    /// entry; ThemeMode, for example, refreshes both the picker index and ThemeId.
    /// </summary>
    private static readonly Dictionary<string, string[]> Raised = new()
    {
        [nameof(AppSettings.AccentColor)] = [nameof(AccentColor)],
        [nameof(AppSettings.ThemeMode)] = [nameof(ThemeModeIndex), nameof(ThemeId)],
        [nameof(AppSettings.SidebarPosition)] = [nameof(SidebarPositionIndex)],
        [nameof(AppSettings.StartWindowState)] = [nameof(WindowStateIndex)],
        [nameof(AppSettings.SplashStyle)] = [nameof(SplashStyleIndex), nameof(IsSplashPreviewVisible)],
        [nameof(AppSettings.TerminalColorScheme)] = [nameof(ColorSchemeIndex)],
        [nameof(AppSettings.AnsiNormalColors)] = [nameof(SchemeSwatches)],
        [nameof(AppSettings.AnsiBrightColors)] = [nameof(SchemeSwatches)],
        [nameof(AppSettings.TerminalFont)] = [nameof(TerminalFont)],
        [nameof(AppSettings.TerminalFontSize)] = [nameof(TerminalFontSize)],
        [nameof(AppSettings.DoubleClickAction)] = [nameof(DoubleClickActionIndex)],
        [nameof(AppSettings.FileExistsAction)] = [nameof(FileExistsActionIndex)],
        [nameof(AppSettings.TrustedLaunchTargets)] = [nameof(HasTrustedLaunchTargets), nameof(TrustedLaunchTargetsSummary)]
    };

    private readonly IKnownHostStore _knownHosts;

    public SettingsViewModel(ISettingsService settings, SshKeyService keys, ISharedCredentialStore credentials, ISessionRepository sessions,
        QuickCommandStore quickCommands, IKnownHostStore knownHosts, IAuditLogService audit, XServerSettingsPageViewModel xServer,
        AboutViewModel about, SyncViewModel sync)
    {
        About = about;
        Sync = sync;
        XServer = xServer;
        Settings = settings.Settings;
        _knownHosts = knownHosts;
        // Removing a host reloads the whole list from the store, so KnownHosts and HasKnownHosts
        // stay in step.
        RemoveKnownHostCommand = ReactiveCommand.Create<KnownHost>(host =>
        {
            knownHosts.Remove(host);
            Reload();
        });
        // Assigning an empty list goes through the store's setter, and the Raised table turns that
        // into the summary and its visibility.
        ClearTrustedLaunchTargetsCommand = ReactiveCommand.Create(() => { Settings.TrustedLaunchTargets = []; });
        Snippets = new QuickCommandEditorViewModel(quickCommands);
        SharedCredentials = new SharedCredentialsViewModel(credentials, sessions, audit);
        KeyManagement = new KeyManagementViewModel(keys, audit);
        Options = new SettingsOptionsViewModel(Settings);
        Proxy = new ProxySettingsViewModel(settings);
        SetAccentColorCommand = ReactiveCommand.Create<string>(color => { Settings.AccentColor = color; });
        // A change event without a property name fails the pattern and raises nothing here.
        Settings.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is { } name && Raised.TryGetValue(name, out var names))
                foreach (var raised in names)
                    this.RaisePropertyChanged(raised);
        };
    }

    public static bool IsSplashScreenSupported => true;

    public AppSettings Settings { get; }

    /// <summary>The Appearance page writes the background image here; it is the same store that its bindings read.</summary>
    public AppSettings Appearance => Settings;

    public SettingsOptionsViewModel Options { get; }
    public ProxySettingsViewModel Proxy { get; }
    public KeyManagementViewModel KeyManagement { get; }
    public SharedCredentialsViewModel SharedCredentials { get; }
    public QuickCommandEditorViewModel Snippets { get; }
    public XServerSettingsPageViewModel XServer { get; }
    public AboutViewModel About { get; }
    public SyncViewModel Sync { get; }
    public TerminalBehaviorSettings TerminalBehavior => Settings.TerminalBehavior;

    /// <summary>
    /// This list is built on each read from the preset fonts plus the current setting. Distinct
    /// drops the current font when it is already a preset, and a custom font still appears as the
    /// last entry.
    /// </summary>
    public IReadOnlyList<string> AvailableTerminalTypes =>
        new[] { DefaultTerminalFont, "DejaVu Sans Mono", "Liberation Mono", "Noto Sans Mono", "monospace", Settings.TerminalFont }.Distinct().ToList();

    public string TerminalFont { get => Settings.TerminalFont; set => Settings.TerminalFont = value ?? DefaultTerminalFont; }
    public double TerminalFontSize { get => Settings.TerminalFontSize; set => Settings.TerminalFontSize = value; }

    public IReadOnlyList<string> ThemeModeOptions { get; } = [Strings.Get("Theme_Purple"), Strings.Get("Theme_White")];
    /// <summary>
    /// A negative index, such as -1 from a cleared selection, is stored as 0, the first theme.
    /// </summary>
    public int ThemeModeIndex { get => (int)Settings.ThemeMode; set => Settings.ThemeMode = (AppThemeMode)Math.Max(0, value); }
    /// <summary>
    /// This is the enum member's name in lower case.
    /// </summary>
    public string ThemeId => Settings.ThemeMode.ToString().ToLowerInvariant();

    public IReadOnlyList<string> AccentPresets { get; } = ["#8B7CF6", "#4FA3F7", "#4CAF50", "#F5B041", "#EF5350", "#26C6DA", "#EC407A"];

    /// <summary>"" follows the theme's accent.</summary>
    public string AccentColor { get => Settings.AccentColor; set => Settings.AccentColor = value ?? ""; }
    public ReactiveCommand<string, RxVoid> SetAccentColorCommand { get; }

    /// <summary>
    /// These use the same clamping as the theme index: negative values store 0.
    /// </summary>
    public int SidebarPositionIndex { get => Settings.SidebarPosition; set => Settings.SidebarPosition = Math.Max(0, value); }
    public int WindowStateIndex { get => Settings.StartWindowState; set => Settings.StartWindowState = Math.Max(0, value); }
    public int SplashStyleIndex { get => Settings.SplashStyle; set => Settings.SplashStyle = Math.Max(0, value); }
    /// <summary>
    /// Every splash style except 5 shows the preview.
    /// </summary>
    public bool IsSplashPreviewVisible => Settings.SplashStyle != 5;

    public IReadOnlyList<string> ColorSchemeNames => TerminalColorSchemes.All.Select(s => s.Name).ToList();

    /// <summary>Picking a scheme fills the four terminal colours and the ANSI palette.</summary>
    public int ColorSchemeIndex
    {
        // FindIndex returns -1 when the stored name matches no built-in scheme, which leaves the
        // picker unselected.
        get => TerminalColorSchemes.All.FindIndex(s => s.Name == Settings.TerminalColorScheme);
        set
        {
            // Out-of-range indexes, including -1, are ignored instead of applied.
            if (value >= 0 && value < TerminalColorSchemes.All.Count)
                TerminalColorSchemes.All[value].ApplyTo(Settings);
        }
    }

    /// <summary>
    /// Normal colours come before bright ones, so 8 and 8 give 16 swatches; the list is rebuilt on
    /// each read and raised when either list changes.
    /// </summary>
    public IReadOnlyList<string> SchemeSwatches => [.. Settings.AnsiNormalColors, .. Settings.AnsiBrightColors];

    public IReadOnlyList<KnownHost> KnownHosts { get; private set; } = [];
    public bool HasKnownHosts => KnownHosts.Count > 0;

    /// <summary>Hides the addresses of the known hosts on the Security page; nothing else changes.</summary>
    public bool MaskKnownHostAddresses { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ReactiveCommand<KnownHost, RxVoid> RemoveKnownHostCommand { get; }

    public bool HasTrustedLaunchTargets => Settings.TrustedLaunchTargets.Count > 0;
    public string TrustedLaunchTargetsSummary => string.Join(", ", Settings.TrustedLaunchTargets);
    public ReactiveCommand<RxVoid, RxVoid> ClearTrustedLaunchTargetsCommand { get; }

    /// <summary>Reads the stores that change outside the settings window again, as it opens.</summary>
    public void Reload()
    {
        // This takes a fresh snapshot and raises both names by hand, because the list is replaced
        // rather than observed.
        KnownHosts = _knownHosts.GetAll();
        this.RaisePropertyChanged(nameof(KnownHosts));
        this.RaisePropertyChanged(nameof(HasKnownHosts));
    }

    /// <summary>
    /// Indexes follow the declared order of the enum values, and negative values clamp to 0.
    /// </summary>
    public int DoubleClickActionIndex { get => (int)Settings.DoubleClickAction; set => Settings.DoubleClickAction = (DoubleClickAction)Math.Max(0, value); }
    public int FileExistsActionIndex { get => (int)Settings.FileExistsAction; set => Settings.FileExistsAction = (FileExistsAction)Math.Max(0, value); }
}

/// <summary>The Options page: the look of the program and its terminal; and the converters of the pages beside it.</summary>
public sealed class SettingsOptionsViewModel(AppSettings settings)
{
    /// <summary>
    /// Error text is visible only when the bound string has characters.
    /// </summary>
    public static readonly IValueConverter ErrorVisibilityConverter = StringConverters.IsNotNullOrEmpty;
    public static readonly IValueConverter CommandEditorVisibleConverter = ObjectConverters.IsNotNull;

    /// <summary>Shows the override box only for built-in commands, whose IsBuiltInOverride has a value.</summary>
    public static readonly IValueConverter BuiltInOverrideHintVisibleConverter = new FuncValueConverter<bool?, bool>(value => value.HasValue);

    /// <summary>
    /// This is the same AppSettings instance the settings view model passes in, so writes here
    /// reach the same store.
    /// </summary>
    public AppSettings Appearance { get; } = settings;
}

/// <summary>A terminal colour scheme: its four colours and the 16 ANSI colours, normal then bright.</summary>
public sealed record TerminalColorScheme(string Name, string Foreground, string Background, string Cursor, string Selection, string[] Ansi)
{
    public void ApplyTo(AppSettings settings)
    {
        (settings.TerminalForeground, settings.TerminalBackground, settings.TerminalCursorColor, settings.TerminalSelectionColor) =
            (Foreground, Background, Cursor, Selection);
        // Entries 0 to 7 become the normal list and the rest the bright list, so a 16-entry array
        // splits 8 and 8; fewer than 8 entries throws.
        settings.AnsiNormalColors = Ansi[..8].ToList();
        settings.AnsiBrightColors = Ansi[8..].ToList();
        // Storing the name lets ColorSchemeIndex find this scheme again, and the Raised entry for
        // TerminalColorScheme refreshes the picker.
        settings.TerminalColorScheme = Name;
    }
}

public static class TerminalColorSchemes
{
    /// <summary>
    /// The list order is the picker order, because ColorSchemeIndex maps positions in this list.
    /// Each Ansi array holds 16 entries, as ApplyTo's split expects.
    /// </summary>
    public static readonly List<TerminalColorScheme> All =
    [
        new("Vela Dark", "#E6E8EC", "#1B1D23", "#E6E8EC", "#553A3466",
            ["#1B1D23", "#EF5350", "#4CAF50", "#F5B041", "#4FA3F7", "#8B7CF6", "#26C6DA", "#E6E8EC",
             "#6B717B", "#FF7A75", "#7BD88F", "#FFD580", "#82C4FF", "#B3A8FF", "#7EE6F2", "#FFFFFF"]),
        new("Solarized Dark", "#839496", "#002B36", "#93A1A1", "#55073642",
            ["#073642", "#DC322F", "#859900", "#B58900", "#268BD2", "#D33682", "#2AA198", "#EEE8D5",
             "#002B36", "#CB4B16", "#586E75", "#657B83", "#839496", "#6C71C4", "#93A1A1", "#FDF6E3"]),
        new("Solarized Light", "#657B83", "#FDF6E3", "#586E75", "#55EEE8D5",
            ["#073642", "#DC322F", "#859900", "#B58900", "#268BD2", "#D33682", "#2AA198", "#EEE8D5",
             "#002B36", "#CB4B16", "#586E75", "#657B83", "#839496", "#6C71C4", "#93A1A1", "#FDF6E3"]),
        new("Dracula", "#F8F8F2", "#282A36", "#F8F8F2", "#5544475A",
            ["#21222C", "#FF5555", "#50FA7B", "#F1FA8C", "#BD93F9", "#FF79C6", "#8BE9FD", "#F8F8F2",
             "#6272A4", "#FF6E6E", "#69FF94", "#FFFFA5", "#D6ACFF", "#FF92DF", "#A4FFFF", "#FFFFFF"])
    ];
}
