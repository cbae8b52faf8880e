using System.Reactive;
using Avalonia;
using Avalonia.Platform.Storage;
using ReactiveUI;
using VelaShell.Controls;
using VelaShell.Core.DirectorySync;

namespace VelaShell.ViewModels;

public readonly record struct SyncRunProgress(int Done, int Total, string Current);

/// <summary>The outcome of a directory-sync run.</summary>
public sealed record DirectorySyncResult(
    int Succeeded, int Failed, bool Cancelled, bool TimestampsUnsupported,
    System.Collections.Generic.IReadOnlyList<string> Errors);

/// <summary>
/// The directory-sync editable settings — the parts of
/// <see cref="SyncRequest"/> the user tunes per run.
/// </summary>
public sealed class DirectorySyncSettings
{
    /// <summary>
    /// Mode has no initializer, so it starts at the enum's zero value.
    /// </summary>
    public SyncMode Mode { get; set; }
    public SyncDirection Direction { get; set; } = SyncDirection.SourceToTarget;
    public bool CompareByTime { get; set; } = true;
    public bool CompareBySize { get; set; } = true;
    /// <summary>
    /// With these defaults, Criteria is Timestamps | Size | Checksums. Turning all three off yields
    /// SyncCriteria.None.
    /// </summary>
    public bool CompareByChecksum { get; set; } = true;
    public bool DeleteExtraneous { get; set; }
    public bool ExistingOnly { get; set; }
    public string FileMask { get; set; } = string.Empty;

    /// <summary>The compare criteria as flags.</summary>
    public SyncCriteria Criteria =>
        (CompareByTime ? SyncCriteria.Timestamps : SyncCriteria.None)
        | (CompareBySize ? SyncCriteria.Size : SyncCriteria.None)
        | (CompareByChecksum ? SyncCriteria.Checksums : SyncCriteria.None);
}
