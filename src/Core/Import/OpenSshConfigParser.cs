using VelaShell.Core.Models;

namespace VelaShell.Core.Import;

/// <summary>Reads the Host blocks of an OpenSSH client config (~/.ssh/config) as sessions; patterns are skipped.</summary>
public static class OpenSshConfigParser
{
    public static IReadOnlyList<SessionProfile> Parse(string text)
    {
        var sessions = new List<SessionProfile>();
        var jumps = new Dictionary<SessionProfile, string>();
        List<SessionProfile> current = [];
        foreach (var raw in text.Split('\n'))
        {
            var line = raw.Trim();
            if (line.Length == 0 || line.StartsWith('#'))
                continue;
            var split = line.IndexOfAny([' ', '\t', '=']);
            if (split < 0)
                continue;
            var key = line[..split].ToLowerInvariant();
            var value = line[(split + 1)..].Trim().TrimStart('=').Trim().Trim('"');
            switch (key)
            {
                case "host":
                    current = value.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Where(alias => alias.IndexOfAny(['*', '?', '!']) < 0)
                        .Select(alias => new SessionProfile { Name = alias, Host = alias })
                        .ToList();
                    sessions.AddRange(current);
                    break;
                case "match":
                    current = [];
                    break;
                case "hostname":
                    current.ForEach(s => s.Host = value);
                    break;
                case "port" when int.TryParse(value, out var port):
                    current.ForEach(s => s.Port = port);
                    break;
                case "user":
                    current.ForEach(s => s.Username = value);
                    break;
                case "identityfile":
                    var path = value.StartsWith("~/") ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), value[2..]) : value;
                    current.ForEach(s => (s.AuthMethod, s.PrivateKeyPath) = (AuthMethod.PrivateKey, path));
                    break;
                case "proxyjump":
                    current.ForEach(s => jumps[s] = value.Split(',')[0].Split('@')[^1]);
                    break;
            }
        }
        foreach (var (session, jump) in jumps)
            session.JumpHostId = sessions.FirstOrDefault(s => s.Name == jump)?.Id;
        return sessions;
    }
}
