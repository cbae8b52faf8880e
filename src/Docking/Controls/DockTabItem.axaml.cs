/*
 * Routes clicks on a docking tab to the terminal view model behind its data context, joining one
 * of four sync input channels or leaving the current one.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace VelaShell.Docking.Controls;

public partial class DockTabItem : DockTabItemBase
{
    public DockTabItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null when the DataContext is not a TerminalDocument or carries no terminal, so every click
    /// handler below then does nothing.
    /// </summary>
    private VelaShell.ViewModels.TerminalTabViewModel? Terminal
        => (DataContext as TerminalDocument)?.Terminal;

    private void JoinChannelA_Click(object? sender, RoutedEventArgs e) => Terminal?.JoinSyncChannel(Services.SyncInputChannel.A);
    private void JoinChannelB_Click(object? sender, RoutedEventArgs e) => Terminal?.JoinSyncChannel(Services.SyncInputChannel.B);
    private void JoinChannelC_Click(object? sender, RoutedEventArgs e) => Terminal?.JoinSyncChannel(Services.SyncInputChannel.C);
    private void JoinChannelD_Click(object? sender, RoutedEventArgs e) => Terminal?.JoinSyncChannel(Services.SyncInputChannel.D);
    private void LeaveSyncChannel_Click(object? sender, RoutedEventArgs e) => Terminal?.LeaveSyncChannel();
}
