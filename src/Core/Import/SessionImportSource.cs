using VelaShell.Core.Models;

namespace VelaShell.Core.Import;

public enum SessionImportSourceKind
{
    OpenSshConfig,
    SessionFile,
    Folder
}

/// <summary>A place sessions are imported from: a file of one kind, or a folder scanned for such files.</summary>
public sealed record SessionImportSource(SessionImportSourceKind Kind, string Name, string? Path)
{
    public static SessionImportSource ForPath(string path) => new(
        Directory.Exists(path) ? SessionImportSourceKind.Folder
        : IsSessionFile(path) ? SessionImportSourceKind.SessionFile
        : SessionImportSourceKind.OpenSshConfig,
        System.IO.Path.GetFileName(path.TrimEnd('/', '\\')), path);

    /// <summary>The sessions the source holds; <paramref name="askPassphrase"/> opens encrypted session files.</summary>
    public async Task<IReadOnlyList<SessionProfile>> ReadAsync(Func<Task<string?>> askPassphrase)
    {
        if (Path is null)
            return [];
        switch (Kind)
        {
            case SessionImportSourceKind.Folder:
                var found = new List<SessionProfile>();
                foreach (var file in Directory.EnumerateFiles(Path).Order())
                    if (IsSessionFile(file) || System.IO.Path.GetFileName(file) == "config")
                        found.AddRange(await ForPath(file).ReadAsync(askPassphrase));
                return found;
            case SessionImportSourceKind.SessionFile:
                return await SessionFileCodec.ReadAsync(Path, askPassphrase);
            default:
                return OpenSshConfigParser.Parse(await File.ReadAllTextAsync(Path));
        }
    }

    private static bool IsSessionFile(string path) =>
        System.IO.Path.GetExtension(path).ToLowerInvariant() is ".json" or ".csv";
}

/// <summary>What an import did: how many sessions were saved and how many existing ones were skipped.</summary>
public sealed record SessionImportOutcome(int Imported, int Skipped);
