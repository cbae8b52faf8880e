/*
 * Defines the shape of an update journal: a phase, the files it tracks (each with whether it
 * existed), and an updater directory, plus a source-generated JSON context that writes the journal
 * indented.
 */
#nullable enable
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VelaShell.Services.Update;

/// <summary>更新包中的一个资源文件（名称、SHA-256、大小）。</summary>
public sealed record UpdateAsset(string Name, string Sha256, long Size);

/// <summary>更新任务日志。</summary>
internal sealed class UpdateJournal
{
    public string Phase { get; set; } = "";
    /// <summary>
    /// Starts as an empty list, so a new journal serializes with no files rather than null.
    /// </summary>
    public List<UpdateJournalFile> Files { get; set; } = [];
    public string UpdaterDirectory { get; set; } = "";
}

/// <summary>日志中的单个受管理文件记录。</summary>
internal sealed class UpdateJournalFile
{
    public string Path { get; set; } = "";
    public bool Existed { get; set; }
}

[JsonSourceGenerationOptions(WriteIndented = true)]
[JsonSerializable(typeof(UpdateJournal))]
internal sealed partial class UpdateJournalContext : JsonSerializerContext
{
}
