using System.Diagnostics;
using Avalonia.Controls;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;
using VelaShell.Docking;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Services;

/// <summary>
/// Starting the program with an ssh://user@host:port argument connects to that target when the Security page allows it,
/// asking first unless the target is trusted; and the program registered as the desktop's ssh:// handler while the page says so.
/// </summary>
public sealed class ExternalLaunch
{
    private readonly AppSettings _settings;
    private readonly ISessionRepository _sessions;
    private readonly IAuditLogService _audit;

    public ExternalLaunch(ISettingsService settings, ISessionRepository sessions, IAuditLogService audit)
    {
        (_settings, _sessions, _audit) = (settings.Settings, sessions, audit);
        _settings.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(AppSettings.RegisterProtocolHandlers) or nameof(AppSettings.AllowExternalLaunch))
                FireAndForget.Run(() => Task.Run(Register), nameof(Register));
        };
    }

    /// <summary>The .desktop entry that names the program as the ssh:// handler.</summary>
    public static string DesktopEntry =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "applications", "velashell-ssh.desktop");

    /// <summary>Connects to the ssh:// target of the arguments, if any; null when there is none or it is not allowed or not confirmed.</summary>
    public async Task<ConnectingDocument?> HandleAsync(IReadOnlyList<string> args, MainWindow window)
    {
        if (args.FirstOrDefault(a => a.StartsWith("ssh://", StringComparison.OrdinalIgnoreCase)) is not { } arg
            || !Uri.TryCreate(arg, UriKind.Absolute, out var uri) || uri.Host.Length == 0)
            return null;
        var port = uri.Port > 0 ? uri.Port : 22;
        var user = Uri.UnescapeDataString(uri.UserInfo.Split(':')[0]);
        var target = $"{user}@{uri.Host}:{port}";
        if (!_settings.AllowExternalLaunch)
        {
            _audit.Record("Launch", "External launch refused", null, target, isProblem: true);
            return null;
        }
        if (_settings.ConfirmExternalLaunch && !_settings.TrustedLaunchTargets.Contains(target))
        {
            var trust = new CheckBox { Content = Strings.Get("Launch_Trust") };
            var content = new StackPanel { Spacing = 8, Children = { new TextBlock { Text = Strings.Format("Launch_Confirm", target) }, trust } };
            if (!await MessageDialog.ShowCustomAsync(window, Strings.Get("Launch_Title"), content, Strings.Get("Sidebar_Connect"), Strings.Get("Cancel"), customIsPrimary: true))
            {
                _audit.Record("Launch", "External launch cancelled", null, target);
                return null;
            }
            if (trust.IsChecked == true)
                _settings.TrustedLaunchTargets = [.. _settings.TrustedLaunchTargets, target];
        }
        _audit.Record("Launch", "External launch", null, target);
        var profile = _sessions.GetAll().FirstOrDefault(s => s.Target == target)
            ?? new SessionProfile { Host = uri.Host, Port = port, Username = user };
        return ((MainWindowViewModel)window.DataContext!).Connect(profile);
    }

    /// <summary>Writes or removes the desktop entry and tells xdg-mime; on other systems there is nothing to write.</summary>
    private void Register()
    {
        if (!OperatingSystem.IsLinux())
            return;
        if (!(_settings.AllowExternalLaunch && _settings.RegisterProtocolHandlers))
        {
            if (File.Exists(DesktopEntry))
                File.Delete(DesktopEntry);
            return;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(DesktopEntry)!);
        File.WriteAllText(DesktopEntry, $"""
            [Desktop Entry]
            Type=Application
            Name=VelaShell
            Exec="{Environment.ProcessPath}" {(Environment.ProcessPath?.EndsWith("dotnet") == true ? $"\"{typeof(App).Assembly.Location}\" " : "")}%u
            MimeType=x-scheme-handler/ssh;
            NoDisplay=true

            """);
        try
        {
            using var mime = Process.Start(new ProcessStartInfo("xdg-mime", ["default", Path.GetFileName(DesktopEntry), "x-scheme-handler/ssh"]) { UseShellExecute = false });
            mime?.WaitForExit(5000);
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            FireAndForget.Log(nameof(Register), ex);
        }
    }
}
