/*
 * Presents the X server settings over the engine's shared config. The pickers offer fixed lists,
 * and ExecutablePath writes straight into the config. Every config change raises the executable
 * path, detection text and command preview again, so they follow edits made here or elsewhere.
 * DetectionText and CommandPreview ask the engine on each read, so each raise runs detection
 * again.
 */
using ReactiveUI;
using VelaShell.Core.Resources;
using VelaShell.Services;

namespace VelaShell.ViewModels.Settings;

/// <summary>The X server page: the engine and its detection, the executable, display, window mode, switches, keyboard, extra arguments and the preview.</summary>
public sealed class XServerSettingsPageViewModel : ReactiveObject
{
    private const string DocumentationUrl = "https://www.x.org/releases/current/doc/man/man1/Xserver.1.xhtml";
    private readonly XServerEngine _engine;

    public XServerSettingsPageViewModel(XServerEngine engine)
    {
        _engine = engine;
        // Any config property raises all three, whichever one changed, because detection and the
        // preview can depend on several settings.
        engine.Config.PropertyChanged += (_, _) =>
        {
            this.RaisePropertyChanged(nameof(ExecutablePath));
            this.RaisePropertyChanged(nameof(DetectionText));
            this.RaisePropertyChanged(nameof(CommandPreview));
        };
    }

    public XServerConfig Config => _engine.Config;
    public IReadOnlyList<string> Engines { get; } = ["Xephyr", "Xvfb", Strings.Get("XServer_OtherEngine")];
    /// <summary>
    /// This yields ':0' through ':9', ten display names.
    /// </summary>
    public IReadOnlyList<string> DisplayNumbers { get; } = Enumerable.Range(0, 10).Select(n => $":{n}").ToList();
    public IReadOnlyList<string> WindowModes { get; } = [Strings.Get("XServer_Window"), Strings.Get("XServer_FullScreen")];
    public IReadOnlyList<string> KeyboardLayouts { get; } = ["us", "gb", "de", "fr", "cn", "jp"];
    public IReadOnlyList<string> KeyboardModels { get; } = ["pc104", "pc105", "macintosh"];

    /// <summary>
    /// A null from the binding is stored as an empty string, so this setter never puts null into
    /// the config.
    /// </summary>
    public string ExecutablePath { get => Config.ExecutablePath; set => Config.ExecutablePath = value ?? ""; }

    public string DetectionText => _engine.Detect() is { } found ? Strings.Format("XServer_Found", found) : Strings.Get("XServer_NotFound");
    public string CommandPreview => _engine.CommandLine;

    /// <summary>
    /// Hands the X server manual address to FireAndForget.OpenExternalAsync for the system to open.
    /// </summary>
    public Task OpenDocumentationAsync() => FireAndForget.OpenExternalAsync(DocumentationUrl);
}
