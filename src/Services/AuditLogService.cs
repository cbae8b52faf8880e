using System.Text.Json;
using VelaShell.Core.Models;

namespace VelaShell.Services;

/// <summary>One security event: when, which kind, what happened, to which session, and whether it went wrong.</summary>
public sealed record AuditEntry(DateTime Time, string Category, string Action, Guid? SessionId, string SessionName, string Detail, bool IsProblem);

public interface IAuditLogService
{
    /// <summary>Raised after an event is recorded, on the thread that recorded it.</summary>
    event Action<AuditEntry>? Recorded;

    void Record(string category, string action, SessionProfile? session, string detail, bool isProblem = false);

    /// <summary>The entries still inside the retention period, oldest first.</summary>
    Task<IReadOnlyList<AuditEntry>> ReadAsync();
}

/// <summary>The audit log as JSON lines in audit.log of the config folder; entries older than the retention days are dropped.</summary>
public sealed class JsonLinesAuditLogService(string path, ISettingsService settings) : IAuditLogService
{
    private readonly object _gate = new();

    public event Action<AuditEntry>? Recorded;

    public void Record(string category, string action, SessionProfile? session, string detail, bool isProblem = false)
    {
        var entry = new AuditEntry(DateTime.Now, category, action, session?.Id, session?.DisplayName ?? "", detail, isProblem);
        lock (_gate)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.AppendAllText(path, JsonSerializer.Serialize(entry) + Environment.NewLine);
        }
        Recorded?.Invoke(entry);
    }

    public Task<IReadOnlyList<AuditEntry>> ReadAsync() => Task.Run<IReadOnlyList<AuditEntry>>(() =>
    {
        lock (_gate)
        {
            if (!File.Exists(path))
                return [];
            var lines = File.ReadAllLines(path);
            var since = DateTime.Now.AddDays(-Math.Max(1, settings.Settings.AuditLogRetentionDays));
            var kept = lines.Select(Parse).OfType<AuditEntry>().Where(e => e.Time >= since).ToList();
            if (kept.Count < lines.Length)
                File.WriteAllLines(path, kept.Select(e => JsonSerializer.Serialize(e)));
            return kept;
        }
    });

    private static AuditEntry? Parse(string line)
    {
        try
        {
            return JsonSerializer.Deserialize<AuditEntry>(line);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
