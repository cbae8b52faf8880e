using System.Text.Json;
using VelaShell.Core.Data;

namespace VelaShell.Core.Credentials;

public interface ISharedCredentialStore
{
    IReadOnlyList<SharedCredential> GetAll();

    SharedCredential? Find(Guid id);

    /// <summary>Adds the credential when its id is new, else replaces the one with its id.</summary>
    void Save(SharedCredential credential);

    void Delete(Guid id);
}

/// <summary>The shared credentials, in credentials.json of the config folder; their secrets in credential-secrets.json beside it.</summary>
public sealed class JsonSharedCredentialStore(string path, string secretsPath) : JsonListStore<SharedCredential>(path), ISharedCredentialStore
{
    private sealed record Secret(string? Password, string? PrivateKeyPassphrase);

    public IReadOnlyList<SharedCredential> GetAll()
    {
        var secrets = LoadSecrets();
        var all = Load();
        foreach (var credential in all)
            if (secrets.TryGetValue(credential.Id, out var secret))
                (credential.Password, credential.PrivateKeyPassphrase) = (secret.Password, secret.PrivateKeyPassphrase);
        return all;
    }

    public SharedCredential? Find(Guid id) => GetAll().FirstOrDefault(c => c.Id == id);

    public void Save(SharedCredential credential)
    {
        Store([.. Load().Where(c => c.Id != credential.Id), credential]);
        var secrets = LoadSecrets();
        secrets[credential.Id] = new Secret(credential.Password, credential.PrivateKeyPassphrase);
        StoreSecrets(secrets);
    }

    public void Delete(Guid id)
    {
        Store(Load().Where(c => c.Id != id));
        var secrets = LoadSecrets();
        secrets.Remove(id);
        StoreSecrets(secrets);
    }

    private Dictionary<Guid, Secret> LoadSecrets()
    {
        try
        {
            return File.Exists(secretsPath) ? JsonSerializer.Deserialize<Dictionary<Guid, Secret>>(File.ReadAllText(secretsPath)) ?? [] : [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    private void StoreSecrets(Dictionary<Guid, Secret> secrets)
    {
        File.WriteAllText(secretsPath, JsonSerializer.Serialize(secrets));
        if (!OperatingSystem.IsWindows())
            File.SetUnixFileMode(secretsPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
    }
}
