using VelaShell.Core.Models;

namespace VelaShell.Core.Data;

public interface ISessionRepository
{
    event EventHandler? Changed;

    IReadOnlyList<SessionProfile> GetAll();

    SessionProfile? Find(Guid id);

    /// <summary>Adds the sessions whose id is new and replaces those whose id is known.</summary>
    void Save(IEnumerable<SessionProfile> sessions);

    void Delete(IEnumerable<Guid> ids);
}

/// <summary>The saved sessions, in sessions.json of the config folder.</summary>
public sealed class JsonSessionRepository(string path) : JsonListStore<SessionProfile>(path), ISessionRepository
{
    public event EventHandler? Changed;

    public IReadOnlyList<SessionProfile> GetAll() => Load();

    public SessionProfile? Find(Guid id) => Load().FirstOrDefault(s => s.Id == id);

    public void Save(IEnumerable<SessionProfile> sessions)
    {
        var all = Load();
        foreach (var session in sessions)
        {
            var at = all.FindIndex(s => s.Id == session.Id);
            if (at >= 0)
                all[at] = session;
            else
                all.Add(session);
        }
        Store(all);
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Delete(IEnumerable<Guid> ids)
    {
        var gone = ids.ToHashSet();
        Store(Load().Where(s => !gone.Contains(s.Id)));
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
