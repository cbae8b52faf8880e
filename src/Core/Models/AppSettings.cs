using ReactiveUI;

namespace VelaShell.Core.Models;

/// <summary>The settings the pages bind; kept as JSON by the settings service.</summary>
public sealed class AppSettings : ReactiveObject
{
    private bool _multiRowTabs;

    public bool MultiRowTabs { get => _multiRowTabs; set => this.RaiseAndSetIfChanged(ref _multiRowTabs, value); }
}
