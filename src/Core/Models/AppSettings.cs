using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using ReactiveUI;

namespace VelaShell.Core.Models;

public enum AppThemeMode
{
    Purple,
    White
}

public enum AppSurfaceMode
{
    Flat,
    Glass
}

public enum AppTabBarMode
{
    Card,
    Classic
}

public enum AppTerminalMode
{
    Flat,
    Glass,
    Cyber
}

public enum DoubleClickAction
{
    System,
    BuiltIn,
    Editor
}

public enum FileExistsAction
{
    Ask,
    Overwrite,
    Skip,
    Rename
}

public enum ProxyKind
{
    None,
    System,
    Http,
    Socks5
}

/// <summary>The settings the pages bind; kept as JSON by the settings service.</summary>
public sealed class AppSettings : ReactiveObject
{
    private bool _multiRowTabs;
    private bool _confirmFirstHostKey = true;
    private bool _blockOnHostKeyChange;
    private string? _defaultAuthKey;
    private ProxyKind _proxyType;
    private string _proxyUrl = "";
    private int _proxyPort = 1080;
    private string _proxyUsername = "";
    private string _proxyPassword = "";
    private bool _disableDnsHost = true;
    private string _terminalFont = "Cascadia Mono, DejaVu Sans Mono, Liberation Mono, monospace";
    private double _terminalFontSize = 13;
    private string _terminalForeground = "#E6E8EC";
    private string _terminalBackground = "#1B1D23";
    private string _terminalCursorColor = "#E6E8EC";
    private string _terminalSelectionColor = "#553A3466";

    public bool MultiRowTabs { get => _multiRowTabs; set => this.RaiseAndSetIfChanged(ref _multiRowTabs, value); }
    public bool ConfirmFirstHostKey { get => _confirmFirstHostKey; set => this.RaiseAndSetIfChanged(ref _confirmFirstHostKey, value); }
    public bool BlockOnHostKeyChange { get => _blockOnHostKeyChange; set => this.RaiseAndSetIfChanged(ref _blockOnHostKeyChange, value); }

    /// <summary>The key (a name of the key folder, or a file) used by sessions that authenticate by key and name none.</summary>
    public string? DefaultAuthKey { get => _defaultAuthKey; set => this.RaiseAndSetIfChanged(ref _defaultAuthKey, value); }

    /// <summary>A key file that logs in is handed to the running ssh-agent.</summary>
    public bool AddKeysToAgent { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public ProxyKind ProxyType { get => _proxyType; set => this.RaiseAndSetIfChanged(ref _proxyType, value); }
    public string ProxyUrl { get => _proxyUrl; set => this.RaiseAndSetIfChanged(ref _proxyUrl, value); }
    public int ProxyPort { get => _proxyPort; set => this.RaiseAndSetIfChanged(ref _proxyPort, value); }
    public string ProxyUsername { get => _proxyUsername; set => this.RaiseAndSetIfChanged(ref _proxyUsername, value); }
    public string ProxyPassword { get => _proxyPassword; set => this.RaiseAndSetIfChanged(ref _proxyPassword, value); }

    /// <summary>Host names go to the proxy unresolved, so the proxy resolves them.</summary>
    public bool DisableDnsHost { get => _disableDnsHost; set => this.RaiseAndSetIfChanged(ref _disableDnsHost, value); }

    public string TerminalFont { get => _terminalFont; set => this.RaiseAndSetIfChanged(ref _terminalFont, value); }
    public double TerminalFontSize { get => _terminalFontSize; set => this.RaiseAndSetIfChanged(ref _terminalFontSize, value); }
    public string TerminalForeground { get => _terminalForeground; set => this.RaiseAndSetIfChanged(ref _terminalForeground, value); }
    public string TerminalBackground { get => _terminalBackground; set => this.RaiseAndSetIfChanged(ref _terminalBackground, value); }
    public string TerminalCursorColor { get => _terminalCursorColor; set => this.RaiseAndSetIfChanged(ref _terminalCursorColor, value); }
    public string TerminalSelectionColor { get => _terminalSelectionColor; set => this.RaiseAndSetIfChanged(ref _terminalSelectionColor, value); }

    public AppThemeMode ThemeMode { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public AppSurfaceMode SurfaceMode { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public AppTabBarMode TabBarMode { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public AppTerminalMode TerminalMode { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowQuickCommandsPanel { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;

    /// <summary>"" follows the theme's accent.</summary>
    public string AccentColor { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public string BackgroundImagePath { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public int BackgroundImageOpacity { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 30;
    public int ContentBackgroundOpacity { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 85;

    /// <summary>Read once at start: the renderer is chosen before the first window.</summary>
    public bool HardwareAcceleration { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public string UiFontFamily { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public double UiFontSize { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 12;
    public int WindowOpacity { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 100;

    /// <summary>0 left, 1 right.</summary>
    public int SidebarPosition { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>At start: 0 as the window was left, 1 maximized, 2 the default size.</summary>
    public int StartWindowState { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool WasMaximized { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>0 Classic, 1 Terminal, 2 Constellation, 3 Prompt, 4 Mascot, 5 None.</summary>
    public int SplashStyle { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string TerminalColorScheme { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public List<string> AnsiNormalColors { get; set => this.RaiseAndSetIfChanged(ref field, value); } =
        ["#1B1D23", "#EF5350", "#4CAF50", "#F5B041", "#4FA3F7", "#8B7CF6", "#26C6DA", "#E6E8EC"];
    public List<string> AnsiBrightColors { get; set => this.RaiseAndSetIfChanged(ref field, value); } =
        ["#6B717B", "#FF7A75", "#7BD88F", "#FFD580", "#82C4FF", "#B3A8FF", "#7EE6F2", "#FFFFFF"];

    public TerminalBehaviorSettings TerminalBehavior { get; set; } = new();

    public bool AutoRecordSessions { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public int AuditLogRetentionDays { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 90;
    public bool AllowExternalLaunch { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ConfirmExternalLaunch { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool RegisterProtocolHandlers { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    /// <summary>ssh:// targets the user trusts to connect without asking.</summary>
    public List<string> TrustedLaunchTargets { get; set => this.RaiseAndSetIfChanged(ref field, value); } = [];
    public bool AlertInApp { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool AlertSound { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool AlertWebhookEnabled { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string AlertWebhookUrl { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";

    /// <summary>The gist API that settings sync talks to.</summary>
    public string GistApiBaseUrl { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "https://api.github.com";

    /// <summary>The update feed's manifest; its version folders sit beside it.</summary>
    public string UpdateFeedUrl { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "https://github.com/example-owner/VelaShell/releases/latest/download/manifest.json";

    public string DefaultDownloadDir { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public string RemoteEditorPath { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public DoubleClickAction DoubleClickAction { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool AutoUploadOnEdit { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public int MaxConcurrentTransfers { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 3;
    public bool PreserveTimestamps { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool FsyncAfterUpload { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool NotifyOnTransferComplete { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public FileExistsAction FileExistsAction { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowHiddenFiles { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool FastRecursiveDelete { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ResumeTransfers { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool AutoCleanTempFiles { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool BandwidthLimitEnabled { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public double UploadLimitMBps { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public double DownloadLimitMBps { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool TransferLoggingEnabled { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public int LogRetentionDays { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 30;
    public string TransferLogDirectory { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
}

/// <summary>How the terminal lays out and marks its lines (the Options page).</summary>
public sealed class TerminalBehaviorSettings : ReactiveObject
{
    public double LineHeight { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 16.6;
    public double Padding { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 6;
    public bool AutoOpenFileBrowser { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowLineNumber { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowLineTimestamp { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowLineTimestampMillis { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowFoldGuideLine { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ShowFoldMarker { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool GutterBlank { get; set => this.RaiseAndSetIfChanged(ref field, value); }
}

/// <summary>RadioButton.IsChecked for one value of an enum setting: checked sets it, unchecked leaves it.</summary>
public static class AppEnumRadioConverters
{
    public static readonly IValueConverter ThemeMode = new EnumRadioConverter();
    public static readonly IValueConverter SurfaceMode = ThemeMode;
    public static readonly IValueConverter TabBarMode = ThemeMode;
    public static readonly IValueConverter TerminalMode = ThemeMode;

    private sealed class EnumRadioConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Equals(value, parameter);

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is true ? parameter : BindingOperations.DoNothing;
    }
}
