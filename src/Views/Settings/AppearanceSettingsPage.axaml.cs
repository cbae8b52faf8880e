/*
 * Sets or clears the background image path on the settings view model's Appearance section. The
 * pick handler starts the async dialog through FireAndForget.Run, and the dialog uses the owning
 * window's storage provider. A missing window, an empty pick or a file with no local path leaves
 * the setting unchanged.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using VelaShell.Services;
using VelaShell.ViewModels;

namespace VelaShell.Views.Settings
{
    /// <summary>
    /// Code-behind for the Appearance page. Owns the file-picker interaction
    /// for choosing and clearing the background image.
    /// </summary>
    public partial class AppearanceSettingsPage : UserControl
    {
        public AppearanceSettingsPage() { InitializeComponent(); }

        private void PickBackgroundImage_Click(object? sender, RoutedEventArgs e)
        {
            FireAndForget.Run(PickBackgroundImageAsync, nameof(PickBackgroundImage_Click));
        }

        private async Task PickBackgroundImageAsync()
        {
            var owner = IWindowHelper.FindOwner(this);
            // Without a window or storage provider there is no dialog to show, so the pick ends
            // silently.
            if (owner?.StorageProvider is null) return;

            var images = new FilePickerFileType("Images")
            {
                Patterns = new[] { "*.png", "*.jpg", "*.jpeg", "*.webp", "*.gif", "*.bmp" },
            };

            var picked = await owner.StorageProvider.OpenFilePickerAsync(new()
            {
                Title = "Select background image",
                AllowMultiple = false,
                FileTypeFilter = new[] { FilePickerFileTypes.All, images },
            });

            var first = picked?.Count > 0 ? picked[0] : null;
            // TryGetLocalPath returns null for files with no local file-system path, so such a
            // pick is ignored like a cancelled dialog.
            var path = first?.TryGetLocalPath();
            if (string.IsNullOrEmpty(path)) return;

            if (DataContext is SettingsViewModel vm)
                vm.Appearance.BackgroundImagePath = path;
        }

        private void ClearBackgroundImage_Click(object? sender, RoutedEventArgs e)
        {
            // An empty string, not null, marks the cleared state.
            if (DataContext is SettingsViewModel vm)
                vm.Appearance.BackgroundImagePath = "";
        }
    }
}
