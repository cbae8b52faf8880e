/*
 * Saves the diagnostics view model's report text to a file chosen with the platform save picker.
 * Nothing is written when the data context is not a diagnostics view model or the picker is
 * cancelled.
 */
using Avalonia.Platform.Storage;
using VelaShell.ViewModels;

namespace VelaShell.Views;

public partial class ConnectionDiagnosticsView
{
    /// <summary>Writes the report to a text file the user picks.</summary>
    private async Task ExportReportAsync()
    {
        if (DataContext is not ConnectionDiagnosticsViewModel vm)
            return;
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = Core.Resources.Strings.Get("Diag_ExportReport"),
            SuggestedFileName = "velashell-diagnostics.txt",
            DefaultExtension = "txt"
        });
        if (file is null)
            return;
        // The stream and the writer are both disposed asynchronously when the method ends, which
        // flushes the report to the file.
        await using var stream = await file.OpenWriteAsync();
        await using var writer = new StreamWriter(stream);
        await writer.WriteAsync(vm.BuildReport());
    }
}
