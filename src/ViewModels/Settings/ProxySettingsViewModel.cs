using ReactiveUI;
using VelaShell.Core.Models;
using VelaShell.Services;

namespace VelaShell.ViewModels.Settings;

/// <summary>The Proxy page: the kind of proxy every connection goes through, and its server.</summary>
public sealed class ProxySettingsViewModel(ISettingsService settings) : ReactiveObject
{
    public AppSettings Settings { get; } = settings.Settings;

    public int SelectedProxyTypeIndex
    {
        get => (int)Settings.ProxyType;
        set
        {
            Settings.ProxyType = (ProxyKind)value;
            this.RaisePropertyChanged();
            this.RaisePropertyChanged(nameof(IsProxyEnabled));
        }
    }

    public bool IsProxyEnabled => Settings.ProxyType is ProxyKind.Http or ProxyKind.Socks5;
}
