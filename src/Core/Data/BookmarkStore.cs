using VelaShell.Core.Models;

namespace VelaShell.Core.Data;

/// <summary>The directory bookmarks of every session, in bookmarks.json of the config folder.</summary>
public sealed class JsonBookmarkStore(string path) : JsonListStore<RemoteDirectoryBookmark>(path)
{
    public IReadOnlyList<RemoteDirectoryBookmark> GetAll(Guid sessionId) => Load().Where(b => b.SessionId == sessionId).ToList();

    /// <summary>Keeps the session's bookmarks as given, the other sessions' as they are.</summary>
    public void Save(Guid sessionId, IEnumerable<RemoteDirectoryBookmark> bookmarks) =>
        Store([.. Load().Where(b => b.SessionId != sessionId), .. bookmarks]);
}
