/*
 * Turns audit entries marked as problems into alerts, each one gated by its own setting: a toast
 * plus a notification, a sound, and a JSON POST of the entry to a webhook. The constructor
 * subscribes to the audit log's Recorded event. Settings are read on every entry, so toggles take
 * effect at once without resubscribing.
 */
using System.Diagnostics;
using System.Net.Http.Json;
using Avalonia.Threading;
using VelaShell.Core.Models;
using VelaShell.Presentation.ViewModels;
using VelaShell.ViewModels;

namespace VelaShell.Services;

/// <summary>A security problem the audit log records raises the alerts the Security page turns on: in-app, a sound, a webhook.</summary>
public sealed class SecurityAlerts
{
    /// <summary>
    /// One shared client for all webhook posts; a post that exceeds ten seconds fails and is
    /// logged.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };
    private readonly AppSettings _settings;
    private readonly ToastHostViewModel _toasts;
    private readonly NotificationPanelViewModel _notifications;

    public SecurityAlerts(IAuditLogService audit, ISettingsService settings, ToastHostViewModel toasts, NotificationPanelViewModel notifications)
    {
        (_settings, _toasts, _notifications) = (settings.Settings, toasts, notifications);
        // The event may arrive on any thread, so only the UI work below is posted to the
        // dispatcher.
        audit.Recorded += entry =>
        {
            if (entry.IsProblem)
                Raise(entry);
        };
    }

    private void Raise(AuditEntry entry)
    {
        if (_settings.AlertInApp)
            Dispatcher.UIThread.Post(() =>
            {
                _toasts.Show($"{entry.Action}: {entry.Detail}", ToastKind.Warning);
                // Entries without a session name are titled by their category instead.
                _notifications.Post(entry.SessionName.Length > 0 ? entry.SessionName : entry.Category, entry.Action, entry.Detail, isWarning: true);
            });
        if (_settings.AlertSound)
            PlaySound();
        // A missing or relative URL silently skips the webhook. A non-success status throws inside
        // the fire-and-forget work and is logged under this class's name.
        if (_settings.AlertWebhookEnabled && Uri.TryCreate(_settings.AlertWebhookUrl, UriKind.Absolute, out var url))
            FireAndForget.Run(async () => (await Http.PostAsJsonAsync(url, entry)).EnsureSuccessStatusCode(), nameof(SecurityAlerts));
    }

    /// <summary>The desktop's warning sound where a player for it is installed, else the console bell.</summary>
    private static void PlaySound()
    {
        const string sound = "/usr/share/sounds/freedesktop/stereo/dialog-warning.oga";
        try
        {
            // paplay is started and its Process handle released at once, without waiting for the
            // sound to finish.
            if (OperatingSystem.IsLinux() && File.Exists(sound))
                Process.Start(new ProcessStartInfo("paplay", [sound]) { UseShellExecute = false })?.Dispose();
            else
                Console.Beep();
        }
        catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or PlatformNotSupportedException)
        {
            // A missing player or an unsupported beep is logged, and the alert goes on without
            // sound.
            FireAndForget.Log(nameof(PlaySound), ex);
        }
    }
}
