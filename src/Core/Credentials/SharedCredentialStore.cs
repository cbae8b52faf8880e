using VelaShell.Core.Data;

namespace VelaShell.Core.Credentials;

public interface ISharedCredentialStore
{
    IReadOnlyList<SharedCredential> GetAll();

    SharedCredential? Find(Guid id);

    /// <summary>Adds the credential when its id is new, else replaces the one with its id.</summary>
    void Save(SharedCredential credential);
}

/// <summary>The shared credentials, in credentials.json of the config folder.</summary>
public sealed class JsonSharedCredentialStore(string path) : JsonListStore<SharedCredential>(path), ISharedCredentialStore
{
    public IReadOnlyList<SharedCredential> GetAll() => Load();

    public SharedCredential? Find(Guid id) => Load().FirstOrDefault(c => c.Id == id);

    public void Save(SharedCredential credential) =>
        Store([.. Load().Where(c => c.Id != credential.Id), credential]);
}
