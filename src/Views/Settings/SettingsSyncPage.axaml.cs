/*
 * Code-behind for a markup-defined settings page that adds no logic of its own.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using VelaShell.Core.Models;
using VelaShell.Core.Sync;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings;

public partial class SettingsSyncPage : UserControl
{
    public SettingsSyncPage()
    {
        // Populates the control from its markup.
        InitializeComponent();
    }
}
