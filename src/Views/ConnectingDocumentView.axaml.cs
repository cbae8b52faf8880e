/*
 * Button handlers forward cancel and retry to the bound document, while close asks the enclosing
 * dock workspace to close it.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using VelaShell.Docking;
using VelaShell.Docking.Controls;

namespace VelaShell.Views;

public partial class ConnectingDocumentView : UserControl
{
    public ConnectingDocumentView() => InitializeComponent();

    /// <summary>
    /// Null when DataContext is unset or another type, so each handler then does nothing.
    /// </summary>
    private ConnectingDocument? Document => DataContext as ConnectingDocument;

    private void Cancel_Click(object? sender, RoutedEventArgs e) => Document?.Cancel();

    private void Retry_Click(object? sender, RoutedEventArgs e) => Document?.Retry();

    private void Close_Click(object? sender, RoutedEventArgs e)
    {
        var doc = Document;
        if (doc == null) return;
        // With no DockWorkspaceControl ancestor or workspace, nothing happens.
        this.FindAncestorOfType<DockWorkspaceControl>()?.Workspace?.RequestClose(doc);
    }
}
