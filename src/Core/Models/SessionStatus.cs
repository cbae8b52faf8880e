namespace VelaShell.Core.Models;

public enum SessionStatus
{
    Disconnected,
    Connecting,
    Connected
}
