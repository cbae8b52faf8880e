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
}
