/*
 * Code-behind for a settings page defined entirely in its markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using VelaShell.Core.Models;
using VelaShell.Presentation.ViewModels;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class SettingsOptionsPage : UserControl
{
    public SettingsOptionsPage()
    {
        // Loads the paired markup; without it the page stays empty.
        InitializeComponent();
    }
}
