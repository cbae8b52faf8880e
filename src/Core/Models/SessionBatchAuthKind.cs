namespace VelaShell.Core.Models;

/// <summary>The ways of signing in that batch edit can set on several sessions at once.</summary>
public enum SessionBatchAuthKind
{
    Shared,
    Password,
    Key,
    Agent
}
