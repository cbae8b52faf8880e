/*
 * Backs the About page with version, runtime and path facts, a fixed dependency list, contributors
 * whose data loads in the background, and update commands. The three update commands all go
 * through RunAsync. It disables further update actions while a step runs, shows a working status
 * and then the step's result or failure text, and always re-enables them at the end.
 */
using System.Reflection;
using Avalonia.Platform.Storage;
using System.Runtime.InteropServices;
using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Resources;
using VelaShell.Services;
using VelaShell.Services.Update;

namespace VelaShell.ViewModels;

/// <summary>Where contributor avatars are cached.</summary>
public static class ContributorAvatarCache
{
    /// <summary>
    /// Recomputed on each read from the program folder; it isn't created here.
    /// </summary>
    public static string Directory => AppPaths.FileIn("avatars");
}

/// <summary>The About page: versions, system, config folder, dependencies, contributors, logs and updates.</summary>
public sealed class AboutViewModel : ReactiveObject
{
    private readonly UpdateService _updates;

    public AboutViewModel(UpdateService updates)
    {
        _updates = updates;
        CheckForUpdatesCommand = ReactiveCommand.CreateFromTask(() => RunAsync(async () =>
        {
            // Check reports both a status text and whether an update is ready to apply, which
            // shows the restart command.
            var (status, ready) = await _updates.CheckAsync();
            IsUpdateReady = ready;
            return status;
        }));
        RestartToUpdateCommand = ReactiveCommand.CreateFromTask(() => RunAsync(() =>
        {
            _updates.Apply();
            IsUpdateReady = false;
            return Task.FromResult(Strings.Get("Update_Restarting"));
        }));
        RepairUpdateCommand = ReactiveCommand.CreateFromTask(() => RunAsync(() => Task.FromResult(_updates.Repair())));
        OpenLogsCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // The log folder is created first, so the launcher always has a folder to open even
            // before any error was logged.
            Directory.CreateDirectory(AppPaths.LogDirectory);
            if ((Avalonia.Application.Current as App)?.MainWindow is { } window)
                await window.Launcher.LaunchDirectoryInfoAsync(new DirectoryInfo(AppPaths.LogDirectory));
        });
        // Property initializers run before the constructor body, so Contributors is already filled
        // here. Each load runs without being awaited, and failures go to the errors log.
        foreach (var contributor in Contributors)
            FireAndForget.Run(contributor.LoadAsync, nameof(ContributorViewModel.LoadAsync));
    }

    /// <summary>
    /// Shows only the first three version components.
    /// </summary>
    public string AppVersion => UpdateService.CurrentVersion.ToString(3);
    public string Framework => RuntimeInformation.FrameworkDescription;
    public string Runtime => $"{RuntimeInformation.RuntimeIdentifier} · Avalonia {Version(typeof(Avalonia.Application))}";
    public string SshLibrary => "SSH.NET " + Version(typeof(Renci.SshNet.SshClient));
    public string OperatingSystem => RuntimeInformation.OSDescription;
    public string ConfigPath => AppPaths.ConfigDirectory;

    public IReadOnlyList<DependencyInfo> Dependencies { get; } =
    [
        new("Avalonia", "MIT", "https://github.com/AvaloniaUI/Avalonia", "https://licenses.nuget.org/MIT"),
        new("ReactiveUI", "MIT", "https://github.com/reactiveui/ReactiveUI", "https://licenses.nuget.org/MIT"),
        new("SSH.NET", "MIT", "https://github.com/sshnet/SSH.NET", "https://licenses.nuget.org/MIT"),
        new("Iciclecreek.Avalonia.Terminal", "MIT", "https://github.com/tomlm/Iciclecreek.Avalonia.Terminal", "https://licenses.nuget.org/MIT"),
        new("Microsoft.Extensions.DependencyInjection", "MIT", "https://github.com/dotnet/runtime", "https://licenses.nuget.org/MIT"),
        new("BouncyCastle.Cryptography", "MIT", "https://www.bouncycastle.org/", "https://licenses.nuget.org/MIT")
    ];

    public IReadOnlyList<ContributorViewModel> Contributors { get; } = [new("example-owner")];

    public bool CanCheckForUpdates { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool IsUpdateReady { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public string? UpdateStatus { get; private set => this.RaiseAndSetIfChanged(ref field, value); }
    public ReactiveCommand<RxVoid, RxVoid> CheckForUpdatesCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> RestartToUpdateCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> RepairUpdateCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> OpenLogsCommand { get; }

    /// <summary>Runs one update step; its outcome, or its failure, becomes the status.</summary>
    private async Task RunAsync(Func<Task<string>> step)
    {
        CanCheckForUpdates = false;
        UpdateStatus = Strings.Get("Update_Working");
        try
        {
            // A listed exception type becomes a failure status; any other exception escapes to the
            // command.
            UpdateStatus = await step();
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException or InvalidDataException or InvalidOperationException or UnauthorizedAccessException
                                       or TaskCanceledException or System.Text.Json.JsonException or FormatException or System.ComponentModel.Win32Exception)
        {
            UpdateStatus = Strings.Format("Update_Failed", ex.Message);
        }
        finally
        {
            CanCheckForUpdates = true;
        }
    }

    /// <summary>
    /// Drops the build metadata after "+", so "11.2.0+abc" shows "11.2.0". It falls back to the
    /// assembly version, then to an empty string.
    /// </summary>
    private static string Version(Type type) =>
        type.Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
        ?? type.Assembly.GetName().Version?.ToString() ?? "";
}
