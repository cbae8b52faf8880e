using VelaShell.Core.Data;

namespace VelaShell.Core.Credentials;

public interface ISharedCredentialStore
{
    IReadOnlyList<SharedCredential> GetAll();

    SharedCredential? Find(Guid id);
}

/// <summary>The shared credentials, in credentials.json of the config folder.</summary>
public sealed class JsonSharedCredentialStore(string path) : JsonListStore<SharedCredential>(path), ISharedCredentialStore
{
    public IReadOnlyList<SharedCredential> GetAll() => Load();

    public SharedCredential? Find(Guid id) => Load().FirstOrDefault(c => c.Id == id);
}
