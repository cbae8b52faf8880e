using System.Security.Cryptography;
using System.Text.RegularExpressions;
using VelaShell.Services.Sftp;

namespace VelaShell.Core.DirectorySync;

/// <summary>Update copies the files the criteria find different; Overwrite copies every file.</summary>
public enum SyncMode
{
    Update,
    Overwrite
}

public enum SyncDirection
{
    SourceToTarget,
    TargetToSource
}

[Flags]
public enum SyncCriteria
{
    None = 0,
    Timestamps = 1,
    Size = 2,
    Checksums = 4
}

/// <summary>One sync: what is copied from where to where, and by which rules.</summary>
public sealed record SyncRequest(IFileSystem Source, string SourcePath, IFileSystem Target, string TargetPath, SyncMode Mode, SyncCriteria Criteria,
    bool DeleteExtraneous = false, bool ExistingOnly = false, string FileMask = "");

public enum SyncActionKind
{
    CreateDirectory,
    Copy,
    Delete
}

/// <summary>One step of a sync plan; Entry is the source file for a copy and the target entry for a delete.</summary>
public sealed record SyncAction(SyncActionKind Kind, FileEntry? Entry, string TargetPath, string RelativePath)
{
    public override string ToString() => $"{Kind switch { SyncActionKind.Copy => "→", SyncActionKind.Delete => "✕", _ => "+" }} {RelativePath}";
}

/// <summary>How two folders differ, file by file, by relative path: by size and modification time.</summary>
public sealed record DirectoryComparison(int Same, IReadOnlyList<string> Different, IReadOnlyList<string> OnlyLeft, IReadOnlyList<string> OnlyRight);

/// <summary>Plans and runs directory syncs and compares folders, between any two file systems.</summary>
public static class DirectorySyncEngine
{
    public static async Task<IReadOnlyList<SyncAction>> PlanAsync(SyncRequest request, CancellationToken cancellationToken = default)
    {
        var actions = new List<SyncAction>();
        var mask = MaskPattern(request.FileMask);
        await PlanFolderAsync(request, request.SourcePath, request.TargetPath, "", mask, actions, cancellationToken);
        return actions;
    }

    /// <summary>Runs the plan; a step that fails is counted and the run goes on.</summary>
    public static async Task<(int Succeeded, int Failed, IReadOnlyList<string> Errors)> RunAsync(SyncRequest request, IReadOnlyList<SyncAction> plan,
        IProgress<(int Done, int Total, string Current)>? progress, CancellationToken cancellationToken)
    {
        var (succeeded, failed, errors) = (0, 0, new List<string>());
        for (var i = 0; i < plan.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var action = plan[i];
            progress?.Report((i, plan.Count, action.RelativePath));
            try
            {
                await Task.Run(async () =>
                {
                    switch (action.Kind)
                    {
                        case SyncActionKind.CreateDirectory:
                            request.Target.CreateDirectory(action.TargetPath);
                            break;
                        case SyncActionKind.Delete:
                            request.Target.Delete(action.Entry!, fast: false);
                            break;
                        default:
                            await using (var input = request.Source.OpenRead(action.Entry!.FullPath))
                            await using (var output = request.Target.OpenWrite(action.TargetPath, append: false))
                                await input.CopyToAsync(output, cancellationToken);
                            request.Target.SetModified(action.TargetPath, action.Entry.ModifiedUtc);
                            break;
                    }
                }, cancellationToken);
                succeeded++;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or Renci.SshNet.Common.SshException)
            {
                failed++;
                errors.Add($"{action.RelativePath}: {ex.Message}");
            }
        }
        progress?.Report((plan.Count, plan.Count, ""));
        return (succeeded, failed, errors);
    }

    public static async Task<DirectoryComparison> CompareAsync(IFileSystem left, string leftPath, IFileSystem right, string rightPath)
    {
        var leftFiles = await FilesAsync(left, leftPath, "");
        var rightFiles = await FilesAsync(right, rightPath, "");
        var different = leftFiles.Keys.Intersect(rightFiles.Keys).Where(k => !SameFile(leftFiles[k], rightFiles[k])).Order().ToList();
        return new DirectoryComparison(leftFiles.Keys.Intersect(rightFiles.Keys).Count() - different.Count, different,
            leftFiles.Keys.Except(rightFiles.Keys).Order().ToList(), rightFiles.Keys.Except(leftFiles.Keys).Order().ToList());
    }

    private static bool SameFile(FileEntry a, FileEntry b) => a.Size == b.Size && Math.Abs((a.ModifiedUtc - b.ModifiedUtc).TotalSeconds) < 2;

    private static async Task<Dictionary<string, FileEntry>> FilesAsync(IFileSystem files, string path, string prefix)
    {
        var all = new Dictionary<string, FileEntry>();
        foreach (var entry in await files.ListAsync(path))
        {
            if (!entry.IsDirectory)
                all[prefix + entry.Name] = entry;
            else
                foreach (var (key, value) in await FilesAsync(files, entry.FullPath, prefix + entry.Name + "/"))
                    all[key] = value;
        }
        return all;
    }

    private static async Task PlanFolderAsync(SyncRequest request, string sourcePath, string targetPath, string relative, Regex? mask,
        List<SyncAction> actions, CancellationToken cancellationToken)
    {
        var sources = await request.Source.ListAsync(sourcePath, cancellationToken);
        var targets = request.Target.Find(targetPath) is { IsDirectory: true }
            ? (await request.Target.ListAsync(targetPath, cancellationToken)).ToDictionary(e => e.Name)
            : [];
        foreach (var source in sources.OrderBy(e => e.Name, StringComparer.Ordinal))
        {
            var target = targets.GetValueOrDefault(source.Name);
            var path = request.Target.Combine(targetPath, source.Name);
            if (source.IsDirectory)
            {
                if (target is null && request.ExistingOnly)
                    continue;
                if (target is null)
                    actions.Add(new SyncAction(SyncActionKind.CreateDirectory, source, path, relative + source.Name + "/"));
                await PlanFolderAsync(request, source.FullPath, path, relative + source.Name + "/", mask, actions, cancellationToken);
            }
            else if (mask?.IsMatch(source.Name) != false && (target is null ? !request.ExistingOnly : await DiffersAsync(request, source, target)))
                actions.Add(new SyncAction(SyncActionKind.Copy, source, path, relative + source.Name));
        }
        if (request.DeleteExtraneous)
            foreach (var extra in targets.Values.Where(t => sources.All(s => s.Name != t.Name)).OrderBy(e => e.Name, StringComparer.Ordinal))
                actions.Add(new SyncAction(SyncActionKind.Delete, extra, extra.FullPath, relative + extra.Name));
    }

    private static async Task<bool> DiffersAsync(SyncRequest request, FileEntry source, FileEntry target)
    {
        if (request.Mode == SyncMode.Overwrite)
            return true;
        if (request.Criteria.HasFlag(SyncCriteria.Timestamps) && Math.Abs((source.ModifiedUtc - target.ModifiedUtc).TotalSeconds) >= 2)
            return true;
        if (request.Criteria.HasFlag(SyncCriteria.Size) && source.Size != target.Size)
            return true;
        if (!request.Criteria.HasFlag(SyncCriteria.Checksums) || source.Size != target.Size)
            return false;
        var (sourceHash, targetHash) = (await HashAsync(request.Source, source.FullPath), await HashAsync(request.Target, target.FullPath));
        return !sourceHash.SequenceEqual(targetHash);
    }

    private static async Task<byte[]> HashAsync(IFileSystem files, string path)
    {
        await using var stream = files.OpenRead(path);
        return await SHA256.HashDataAsync(stream);
    }

    /// <summary>"*.txt;*.md" as one pattern over file names; empty matches everything.</summary>
    private static Regex? MaskPattern(string mask) =>
        string.IsNullOrWhiteSpace(mask) ? null
        : new Regex("^(" + string.Join("|", mask.Split(';', ',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(m => Regex.Escape(m).Replace(@"\*", ".*").Replace(@"\?", "."))) + ")$", RegexOptions.IgnoreCase);
}
