/*
 * Avalonia code-behind user control whose layout comes from its markup.
 */
using Avalonia.Controls;

namespace VelaShell.Views.Settings;

public partial class ProxySettingsPage : UserControl
{
    public ProxySettingsPage()
    {
        // Builds the markup-defined controls; named children exist only afterwards.
        InitializeComponent();
    }
}
