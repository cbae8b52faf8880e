/*
 * Settings page whose pointer handler opens the link held in a pressed TextBlock's Tag through the
 * top-level launcher.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using VelaShell.Services;

namespace VelaShell.Views.Settings;

public partial class SyncPage : UserControl
{
    public SyncPage()
    {
        InitializeComponent();
    }

    private void OpenLink_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        FireAndForget.Run(async () =>
        {
            // Presses on anything other than a TextBlock with a string Tag do nothing.
            if (sender is not TextBlock tb || tb.Tag is not string url)
                return;
            var topLevel = TopLevel.GetTopLevel(this);
            // With no top level or launcher, nothing opens.
            if (topLevel?.Launcher is { } launcher)
                await launcher.LaunchUriAsync(new Uri(url));
        }, "OpenLink_PointerPressed");
    }
}
