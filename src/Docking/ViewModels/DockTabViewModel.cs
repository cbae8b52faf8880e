using Avalonia.Media;
using ReactiveUI;
using VelaShell.Docking.Models;

namespace VelaShell.Docking.ViewModels;

/// <summary>A document shown as a tab in the dock workspace.</summary>
public class DockTabViewModel : ReactiveObject
{
    private string _title = "";
    private bool _isPinned;
    private IBrush? _accentBrush;
    private DockTabIcon? _icon;

    public string Title
    {
        get => _title;
        set
        {
            this.RaiseAndSetIfChanged(ref _title, value);
            this.RaisePropertyChanged(nameof(TitleToolTip));
        }
    }

    public virtual string TitleToolTip => Title;
    public bool IsPinned { get => _isPinned; set => this.RaiseAndSetIfChanged(ref _isPinned, value); }
    public IBrush? AccentBrush { get => _accentBrush; set => this.RaiseAndSetIfChanged(ref _accentBrush, value); }
    public DockTabIcon? Icon { get => _icon; set => this.RaiseAndSetIfChanged(ref _icon, value); }
    public virtual bool IsConnecting => false;
    public virtual bool HasConnectionError => false;

    /// <summary>Called once when the workspace has closed the tab.</summary>
    public virtual void OnClosed()
    {
    }
}
