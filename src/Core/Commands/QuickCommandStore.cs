using System.Text.Json;
using VelaShell.Core.Data;
using VelaShell.Services;

namespace VelaShell.Core.Commands;

/// <summary>A command that the quick-commands panel sends to terminals.</summary>
public sealed class QuickCommand
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public string CommandText { get; set; } = "";
    public string Description { get; set; } = "";

    public QuickCommand Copy() => (QuickCommand)MemberwiseClone();
}

/// <summary>A built-in command replaced by the user, with the original kept to restore it.</summary>
public sealed record QuickCommandOverride(QuickCommand Backup, QuickCommand Replacement);

/// <summary>What quick-commands.json holds: the user's commands and the built-in commands they override.</summary>
public sealed class QuickCommandLibrary
{
    public List<QuickCommand> Commands { get; set; } = [];
    public List<QuickCommandOverride> BuiltInOverrides { get; set; } = [];
}

/// <summary>The quick commands: the built-in group (with the user's overrides) and the user's groups, in the config folder.</summary>
public sealed class QuickCommandStore(string path)
{
    public const string BuiltInCategory = "内置指令";

    public static readonly IReadOnlyList<QuickCommand> BuiltIns =
    [
        new() { Id = new Guid("7d1f0a51-0000-4000-8000-000000000001"), Name = "Ctrl+C", CommandText = "\u0003", Description = "中断当前程序" },
        new() { Id = new Guid("7d1f0a51-0000-4000-8000-000000000002"), Name = "Top", CommandText = "top", Description = "进程与负载" },
        new() { Id = new Guid("7d1f0a51-0000-4000-8000-000000000003"), Name = "Release", CommandText = "sync && echo 3 | sudo tee /proc/sys/vm/drop_caches", Description = "释放页缓存" },
        new() { Id = new Guid("7d1f0a51-0000-4000-8000-000000000004"), Name = "Disk", CommandText = "df -h", Description = "磁盘用量" },
        new() { Id = new Guid("7d1f0a51-0000-4000-8000-000000000005"), Name = "Memory", CommandText = "free -h", Description = "内存用量" }
    ];

    public event EventHandler? Changed;

    public QuickCommandLibrary Load() => JsonFile.Read<QuickCommandLibrary>(path, nameof(QuickCommandStore)) ?? new();

    public void Save(QuickCommandLibrary library)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(library, new JsonSerializerOptions { WriteIndented = true }));
        Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The built-in commands as they stand now, overrides applied.</summary>
    public IReadOnlyList<QuickCommand> CurrentBuiltIns(QuickCommandLibrary library) =>
        BuiltIns.Select(b => library.BuiltInOverrides.FirstOrDefault(o => o.Backup.Id == b.Id)?.Replacement ?? b).ToList();
}
