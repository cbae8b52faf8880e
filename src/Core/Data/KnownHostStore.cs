using VelaShell.Core.Models;

namespace VelaShell.Core.Data;

public interface IKnownHostStore
{
    IReadOnlyList<KnownHost> GetAll();

    KnownHost? Find(string host, int port);

    /// <summary>Trusts the key, replacing any key known for the same host and port.</summary>
    void Trust(KnownHost host);

    void Remove(KnownHost host);
}

/// <summary>The trusted host keys, in known_hosts.json of the config folder.</summary>
public sealed class JsonKnownHostStore(string path) : JsonListStore<KnownHost>(path), IKnownHostStore
{
    public IReadOnlyList<KnownHost> GetAll() => Load();

    public KnownHost? Find(string host, int port) =>
        Load().FirstOrDefault(k => k.Port == port && string.Equals(k.Host, host, StringComparison.OrdinalIgnoreCase));

    public void Trust(KnownHost host)
    {
        var all = Load();
        all.RemoveAll(k => k.Port == host.Port && string.Equals(k.Host, host.Host, StringComparison.OrdinalIgnoreCase));
        all.Add(host);
        Store(all);
    }

    public void Remove(KnownHost host)
    {
        var all = Load();
        all.Remove(host);
        Store(all);
    }
}
