/*
 * A user control whose constructor only calls InitializeComponent, leaving its content to the
 * markup that call loads.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using ReactiveUI;
using VelaShell.ViewModels.Settings;

namespace VelaShell.Views.Settings;

public partial class TerminalSettingsPage : UserControl
{
    public TerminalSettingsPage()
    {
        // Builds the control's content, so any added setup that touches its named controls must
        // come after this call.
        this.InitializeComponent();
    }
}
