/*
 * Small helpers for the user's home and Downloads folders, a single-file open picker, and finding
 * the top-level window that owns a control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace VelaShell.Services;

public static class StorageDefaults
{
    public static Task<IStorageFolder?> HomeAsync(TopLevel owner) =>
        owner.StorageProvider.TryGetFolderFromPathAsync(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
}

public static class UserPathResolver
{
    /// <summary>
    /// The folder is only named here, not created.
    /// </summary>
    public static string Downloads =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
}

public static class FilePickerHelper
{
    public static async Task<string?> OpenFileAsync(TopLevel owner, string title)
    {
        var files = await owner.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions { Title = title, AllowMultiple = false });
        // Null when the picker is cancelled or the chosen item has no local file path.
        return files.Count > 0 ? files[0].TryGetLocalPath() : null;
    }
}

public interface IWindowHelper
{
    static TopLevel? FindOwner(Visual visual) => TopLevel.GetTopLevel(visual);
}
