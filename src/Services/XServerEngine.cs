using System.Diagnostics;
using System.Text.Json;
using ReactiveUI;
using VelaShell.Core.Data;

namespace VelaShell.Services;

/// <summary>The X server settings, kept in xserver.json of the config folder.</summary>
public sealed class XServerConfig : ReactiveObject
{
    /// <summary>0 Xephyr, 1 Xvfb, 2 another X server program.</summary>
    public int Engine { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string ExecutablePath { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public int DisplayNumber { get; set => this.RaiseAndSetIfChanged(ref field, value); } = 5;

    /// <summary>0 a window, 1 full screen.</summary>
    public int WindowMode { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool CompositingManager { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool ShowSource { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool Clipboard { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public string KeyboardLayout { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "us";
    public bool HostInputMethod { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool RestrictForwarded { get; set => this.RaiseAndSetIfChanged(ref field, value); } = true;
    public bool DisplayPerSession { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool ListenTcp { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string KeyboardModel { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "pc105";
    public string ExtraArguments { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
}

/// <summary>The X server the program launches: the configured executable with the arguments its settings make.</summary>
public sealed class XServerEngine
{
    public static readonly string[] EngineNames = ["Xephyr", "Xvfb", ""];
    private readonly string _path;
    private Process? _process;

    public XServerEngine(string path)
    {
        _path = path;
        Config = JsonFile.Read<XServerConfig>(path, nameof(XServerEngine)) ?? new();
        Config.PropertyChanged += (_, _) => Save();
    }

    public XServerConfig Config { get; }

    /// <summary>Raised when the server process starts or ends.</summary>
    public event EventHandler? StateChanged;

    public bool IsRunning => _process is { HasExited: false };
    public string Socket => $"/tmp/.X11-unix/X{Config.DisplayNumber}";

    /// <summary>The executable that runs: the configured path, else the engine's program found on PATH; null when there is none.</summary>
    public string? Detect()
    {
        if (Config.ExecutablePath.Length > 0)
            return File.Exists(Config.ExecutablePath) ? Config.ExecutablePath : null;
        var name = EngineNames[Math.Clamp(Config.Engine, 0, 2)];
        return name.Length == 0 ? null : (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator)
            .Select(dir => Path.Combine(dir, name)).FirstOrDefault(File.Exists);
    }

    /// <summary>The command line the settings make, as the preview shows it.</summary>
    public IReadOnlyList<string> Arguments()
    {
        var xephyr = Path.GetFileName(Detect() ?? Config.ExecutablePath).StartsWith("Xephyr", StringComparison.Ordinal) || (Config.ExecutablePath.Length == 0 && Config.Engine == 0);
        var args = new List<string> { $":{Config.DisplayNumber}", Config.ListenTcp ? "-listen" : "-nolisten", "tcp", "-noreset",
            Config.CompositingManager ? "+extension" : "-extension", "Composite" };
        if (xephyr)
        {
            args.AddRange(Config.WindowMode == 1 ? ["-fullscreen"] : ["-resizeable"]);
            args.AddRange(["-keybd", $"ephyr,,,xkbmodel={Config.KeyboardModel},xkblayout={Config.KeyboardLayout}"]);
        }
        else
            args.AddRange(["-screen", "0", "1280x800x24"]);
        args.AddRange(Config.ExtraArguments.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        return args;
    }

    public string CommandLine => string.Join(" ", [Detect() ?? Config.ExecutablePath, .. Arguments()]);

    public void Start()
    {
        if (IsRunning)
            return;
        var executable = Detect() ?? throw new FileNotFoundException(Core.Resources.Strings.Get("XServer_NotFound"), Config.ExecutablePath);
        _process = Process.Start(new ProcessStartInfo(executable, Arguments()) { UseShellExecute = false, RedirectStandardError = true })!;
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginErrorReadLine();
        _process.EnableRaisingEvents = true;
        _process.Exited += (_, _) => StateChanged?.Invoke(this, EventArgs.Empty);
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Ends the server with SIGTERM, so that it removes its lock file and socket; killed when it does not end.</summary>
    public void Stop()
    {
        if (_process is { } process && !process.HasExited)
        {
            if (OperatingSystem.IsWindows() || kill(process.Id, 15) != 0 || !process.WaitForExit(5000))
                process.Kill();
            process.WaitForExit(5000);
        }
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    [System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
    private static extern int kill(int pid, int signal);

    /// <summary>Asks the server to let go of keyboard and pointer grabs (the XF86Ungrab key, through xdotool when installed).</summary>
    public void BreakGrabs()
    {
        try
        {
            using var ungrab = Process.Start(new ProcessStartInfo("xdotool", ["key", "XF86Ungrab"])
                { UseShellExecute = false, Environment = { ["DISPLAY"] = $":{Config.DisplayNumber}" } });
            ungrab?.WaitForExit(3000);
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            FireAndForget.Log(nameof(BreakGrabs), ex);
        }
    }

    private void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(Config, new JsonSerializerOptions { WriteIndented = true }));
    }
}
