/*
 * Docking tab item whose constructor loads its paired Avalonia XAML layout.
 */
using Avalonia.Controls;

namespace VelaShell.Docking.Controls;

public partial class ConnectingDockTabItem : DockTabItemBase
{
    public ConnectingDockTabItem()
    {
        InitializeComponent();
    }
}
