using Avalonia.Media;
using VelaShell.Docking.ViewModels;

namespace VelaShell.Docking.Models;

/// <summary>An icon of a tab: a geometry on a square view box, filled when Fill is set, else stroked.</summary>
public sealed record DockTabIcon(Geometry Data, double ViewBoxSize = 24, IBrush? Fill = null);

/// <summary>A plugin's own tab.</summary>
public class DockTabModel : DockTabViewModel
{
    public string Tooltip => TitleToolTip;
}
