using Renci.SshNet;
using Renci.SshNet.Security;
using VelaShell.Core.Ssh;

namespace VelaShell.Core.Services;

/// <summary>The key pairs of the config folder's keys/ folder: each private key file beside its .pub line.</summary>
public sealed class SshKeyService(string directory)
{
    public string Directory { get; } = directory;

    /// <summary>The private key file of a key's name; a full path stays as it is.</summary>
    public string PathOf(string name) => Path.Combine(Directory, name);

    public IReadOnlyList<SshKeyInfo> GetAll() =>
        !System.IO.Directory.Exists(Directory) ? [] :
        System.IO.Directory.GetFiles(Directory, "*.pub").Order()
            .Select(pub => Describe(pub[..^4], File.ReadAllText(pub).Trim()))
            .Where(key => key is not null && File.Exists(key.PrivateKeyPath)).Select(key => key!).ToList();

    public SshKeyInfo Generate(int algorithm)
    {
        var name = FreeName("id_" + OpenSshKeys.Algorithms[algorithm]);
        var (privateKey, publicLine) = OpenSshKeys.Generate(algorithm, name + "@velashell");
        return Write(name, privateKey, publicLine);
    }

    /// <summary>Copies an OpenSSH or PEM private key file into the folder; throws when the file holds no key, or it needs a passphrase that is not given.</summary>
    public SshKeyInfo Import(string path, string? passphrase)
    {
        using var file = string.IsNullOrEmpty(passphrase) ? new PrivateKeyFile(path) : new PrivateKeyFile(path, passphrase);
        var type = file.Key.ToString();
        var blob = file.HostKeyAlgorithms.OfType<KeyHostAlgorithm>().First(a => a.Name == type).Data;
        var name = FreeName(Path.GetFileNameWithoutExtension(path));
        return Write(name, File.ReadAllText(path), $"{type} {Convert.ToBase64String(blob)} {name}");
    }

    public void Delete(SshKeyInfo key)
    {
        File.Delete(key.PrivateKeyPath);
        File.Delete(key.PrivateKeyPath + ".pub");
    }

    private SshKeyInfo Write(string name, string privateKey, string publicLine)
    {
        System.IO.Directory.CreateDirectory(Directory);
        var path = PathOf(name);
        File.WriteAllText(path, privateKey);
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.WriteAllText(path + ".pub", publicLine + "\n");
        return Describe(path, publicLine)!;
    }

    private string FreeName(string name)
    {
        var free = name;
        for (var i = 2; File.Exists(PathOf(free)) || File.Exists(PathOf(free) + ".pub"); i++)
            free = $"{name}_{i}";
        return free;
    }

    private static SshKeyInfo? Describe(string privatePath, string publicLine)
    {
        var parts = publicLine.Split(' ', 3);
        if (parts.Length < 2)
            return null;
        try
        {
            return new SshKeyInfo(Path.GetFileName(privatePath), parts[0], OpenSshKeys.Fingerprint(Convert.FromBase64String(parts[1])), privatePath, publicLine);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
