/*
 * Gives a transfer one interface over two kinds of storage: the local disk and a server reached by
 * SFTP, with an SSH client for shell commands. Callers list, find, read, write, delete and
 * timestamp entries through IFileSystem without knowing which side they hold. Paths are native
 * strings on the local side and slash-separated strings on the server. FileEntry carries the
 * listing data plus text the UI shows.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace VelaShell.Services.Sftp;

/// <summary>One file or folder of a listing.</summary>
public sealed record FileEntry(string Name, string FullPath, bool IsDirectory, long Size, DateTime ModifiedUtc)
{
    /// <summary>
    /// Shift binds tighter than comparison, so the MB step starts at 1048576. Example: 1023 gives
    /// "1023 B", 1536 gives "1.5 KB", and 3145728 gives "3 MB".
    /// </summary>
    public string SizeText => IsDirectory ? "" : Size < 1024 ? $"{Size} B" : Size < 1 << 20 ? $"{Size / 1024.0:0.#} KB" : $"{Size / 1048576.0:0.#} MB";
    public string ModifiedText => ModifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
}

/// <summary>The files of one side of a transfer: this computer, or a server over SFTP.</summary>
public interface IFileSystem
{
    string Name { get; }
    string Combine(string directory, string name);
    string? Parent(string path);
    Task<IReadOnlyList<FileEntry>> ListAsync(string path, CancellationToken cancellationToken = default);
    FileEntry? Find(string path);
    Stream OpenRead(string path);

    /// <summary>Opens for writing: appended to when <paramref name="append"/>, else from empty.</summary>
    Stream OpenWrite(string path, bool append);
    void CreateDirectory(string path);
    void Delete(FileEntry entry, bool fast);
    void SetModified(string path, DateTime utc);

    /// <summary>Asks the storage to write the file through to disk.</summary>
    void Flush(string path);
}

public sealed class LocalFileSystem : IFileSystem
{
    public static readonly LocalFileSystem Instance = new();

    public string Name => Environment.MachineName;
    public string Combine(string directory, string name) => Path.Combine(directory, name);
    /// <summary>
    /// Trimming the trailing separator first makes "/a/b/" give "/a"; a root gives null.
    /// </summary>
    public string? Parent(string path) => Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(path));

    public Task<IReadOnlyList<FileEntry>> ListAsync(string path, CancellationToken cancellationToken = default) =>
        Task.Run<IReadOnlyList<FileEntry>>(() => new DirectoryInfo(path).EnumerateFileSystemInfos().Select(Entry).ToList(), cancellationToken);

    public FileEntry? Find(string path) =>
        Directory.Exists(path) ? Entry(new DirectoryInfo(path)) : File.Exists(path) ? Entry(new FileInfo(path)) : null;

    public Stream OpenRead(string path) => File.OpenRead(path);
    /// <summary>
    /// Append keeps existing bytes and writes after them, while Create truncates or creates the
    /// file.
    /// </summary>
    public Stream OpenWrite(string path, bool append) => new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
    public void CreateDirectory(string path) => Directory.CreateDirectory(path);

    /// <summary>
    /// The fast flag has no effect locally; folders are always removed with their contents.
    /// </summary>
    public void Delete(FileEntry entry, bool fast)
    {
        if (entry.IsDirectory)
            Directory.Delete(entry.FullPath, recursive: true);
        else
            File.Delete(entry.FullPath);
    }

    public void SetModified(string path, DateTime utc) => File.SetLastWriteTimeUtc(path, utc);

    /// <summary>
    /// Opens the existing file for read and write, then asks the OS to flush its buffers to disk; a
    /// missing file throws.
    /// </summary>
    public void Flush(string path)
    {
        using var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);
        stream.Flush(flushToDisk: true);
    }

    /// <summary>
    /// Folders get size zero, which SizeText shows as empty anyway.
    /// </summary>
    private static FileEntry Entry(FileSystemInfo info) =>
        new(info.Name, info.FullName, info is DirectoryInfo, info is FileInfo file ? file.Length : 0, info.LastWriteTimeUtc);
}

/// <summary>A server's files over SFTP; the SSH connection beside it runs the fast delete and the flush.</summary>
public sealed class SftpFileSystem(SftpClient sftp, SshClient ssh, string name) : IFileSystem
{
    public SftpClient Client { get; } = sftp;
    public string Name { get; } = name;
    /// <summary>
    /// Trailing slashes are trimmed before joining, so ("/", "x") gives "/x" and ("/home/u/", "f")
    /// gives "/home/u/f".
    /// </summary>
    public string Combine(string directory, string name) => directory.TrimEnd('/') + "/" + name;
    public string? Parent(string path)
    {
        var trimmed = path.TrimEnd('/');
        var at = trimmed.LastIndexOf('/');
        // Examples: "/home/u" gives "/home", "/home" gives "/", while "/" and a name with no slash
        // give null.
        return trimmed.Length == 0 || at < 0 ? null : at == 0 ? "/" : trimmed[..at];
    }

    public async Task<IReadOnlyList<FileEntry>> ListAsync(string path, CancellationToken cancellationToken = default)
    {
        var entries = new List<FileEntry>();
        // The server's listing includes "." and "..", which are dropped so callers never recurse
        // into them.
        await foreach (var file in Client.ListDirectoryAsync(path, cancellationToken))
            if (file.Name is not "." and not "..")
                entries.Add(Entry(file));
        return entries;
    }

    public FileEntry? Find(string path) => Client.Exists(path) ? Entry(Client.Get(path)) : null;
    public Stream OpenRead(string path) => Client.OpenRead(path);
    public Stream OpenWrite(string path, bool append) => Client.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
    public void CreateDirectory(string path) => Client.CreateDirectory(path);

    public void Delete(FileEntry entry, bool fast)
    {
        if (!entry.IsDirectory)
            Client.DeleteFile(entry.FullPath);
        else if (fast)
            Run($"rm -rf -- {Quote(entry.FullPath)}");
        else
        {
            // The slow path empties the folder depth first, blocking on each listing, because the
            // SFTP folder delete needs an empty folder.
            foreach (var child in ListAsync(entry.FullPath).GetAwaiter().GetResult())
                Delete(child, fast: false);
            Client.DeleteDirectory(entry.FullPath);
        }
    }

    public void SetModified(string path, DateTime utc) => Client.SetLastWriteTimeUtc(path, utc);
    /// <summary>
    /// Runs the server's sync on the file, since SFTP itself has no flush.
    /// </summary>
    public void Flush(string path) => Run($"sync -- {Quote(path)}");

    private void Run(string command)
    {
        using var run = ssh.RunCommand(command);
        // A non-zero exit becomes an IOException carrying the command's error output.
        if (run.ExitStatus != 0)
            throw new IOException(run.Error.Trim());
    }

    /// <summary>
    /// Wraps the path in single quotes and turns each embedded quote into '\'' (close, escaped
    /// quote, reopen), so "it's" becomes 'it'\''s'.
    /// </summary>
    private static string Quote(string path) => "'" + path.Replace("'", "'\\''") + "'";

    private static FileEntry Entry(ISftpFile file) => new(file.Name, file.FullName, file.IsDirectory, file.Length, file.LastWriteTimeUtc);
}
