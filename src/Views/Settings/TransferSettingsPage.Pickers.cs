/*
 * Wraps the Avalonia storage provider's single-folder and single-file pickers for the transfer
 * settings page. Each returns a local path, or null when the page has no top level, the user
 * cancels, or the item has no local path.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace VelaShell.Views.Settings;

/// <summary>A file type for the open picker: its name and glob patterns.</summary>
public sealed record FileTypeFilter(string Name, IReadOnlyList<string> Patterns);

public partial class TransferSettingsPage
{
    private async Task<string?> PickDirectoryAsync(string title, string? initialPath)
    {
        if (TopLevel.GetTopLevel(this)?.StorageProvider is not { } storage)
            return null;
        var folders = await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            SuggestedStartLocation = string.IsNullOrEmpty(initialPath) ? null : await storage.TryGetFolderFromPathAsync(initialPath)
        });
        // Cancelling gives an empty list, and TryGetLocalPath can still give null for an item that
        // is not on the local file system.
        return folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
    }

    private async Task<string?> PickOpenFileAsync(string title, FileTypeFilter filter)
    {
        if (TopLevel.GetTopLevel(this)?.StorageProvider is not { } storage)
            return null;
        var files = await storage.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter = [new FilePickerFileType(filter.Name) { Patterns = filter.Patterns }, FilePickerFileTypes.All]
        });
        return files.Count > 0 ? files[0].TryGetLocalPath() : null;
    }
}
