using ReactiveUI;

namespace VelaShell.Core.Models;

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
    private double _terminalPadding = 6;
    private string _terminalForeground = "#E6E8EC";
    private string _terminalBackground = "#1B1D23";
    private string _terminalCursorColor = "#E6E8EC";
    private string _terminalSelectionColor = "#553A3466";

    public bool MultiRowTabs { get => _multiRowTabs; set => this.RaiseAndSetIfChanged(ref _multiRowTabs, value); }
    public bool ConfirmFirstHostKey { get => _confirmFirstHostKey; set => this.RaiseAndSetIfChanged(ref _confirmFirstHostKey, value); }
    public bool BlockOnHostKeyChange { get => _blockOnHostKeyChange; set => this.RaiseAndSetIfChanged(ref _blockOnHostKeyChange, value); }

    /// <summary>The private key file used by sessions that authenticate by key and name none.</summary>
    public string? DefaultAuthKey { get => _defaultAuthKey; set => this.RaiseAndSetIfChanged(ref _defaultAuthKey, value); }

    public ProxyKind ProxyType { get => _proxyType; set => this.RaiseAndSetIfChanged(ref _proxyType, value); }
    public string ProxyUrl { get => _proxyUrl; set => this.RaiseAndSetIfChanged(ref _proxyUrl, value); }
    public int ProxyPort { get => _proxyPort; set => this.RaiseAndSetIfChanged(ref _proxyPort, value); }
    public string ProxyUsername { get => _proxyUsername; set => this.RaiseAndSetIfChanged(ref _proxyUsername, value); }
    public string ProxyPassword { get => _proxyPassword; set => this.RaiseAndSetIfChanged(ref _proxyPassword, value); }

    /// <summary>Host names go to the proxy unresolved, so the proxy resolves them.</summary>
    public bool DisableDnsHost { get => _disableDnsHost; set => this.RaiseAndSetIfChanged(ref _disableDnsHost, value); }

    public string TerminalFont { get => _terminalFont; set => this.RaiseAndSetIfChanged(ref _terminalFont, value); }
    public double TerminalFontSize { get => _terminalFontSize; set => this.RaiseAndSetIfChanged(ref _terminalFontSize, value); }
    public double TerminalPadding { get => _terminalPadding; set => this.RaiseAndSetIfChanged(ref _terminalPadding, value); }
    public string TerminalForeground { get => _terminalForeground; set => this.RaiseAndSetIfChanged(ref _terminalForeground, value); }
    public string TerminalBackground { get => _terminalBackground; set => this.RaiseAndSetIfChanged(ref _terminalBackground, value); }
    public string TerminalCursorColor { get => _terminalCursorColor; set => this.RaiseAndSetIfChanged(ref _terminalCursorColor, value); }
    public string TerminalSelectionColor { get => _terminalSelectionColor; set => this.RaiseAndSetIfChanged(ref _terminalSelectionColor, value); }
}
