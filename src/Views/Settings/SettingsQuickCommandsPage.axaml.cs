/*
 * Code-behind for a settings page whose controls are all declared in markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using VelaShell.Core.Models;
using VelaShell.Presentation.ViewModels;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class SettingsQuickCommandsPage : UserControl
{
    public SettingsQuickCommandsPage()
    {
        // Builds this control's visual tree from the paired markup file.
        InitializeComponent();
    }
}
