namespace VelaShell.Core.Models;

/// <summary>A local folder and a remote folder of one session, to move both panes of an SFTP tab to at once.</summary>
public sealed class RemoteDirectoryBookmark
{
    public Guid Id { get; set; }
    public Guid SessionId { get; set; }
    public string Name { get; set; } = "";
    public string LocalPath { get; set; } = "";
    public string RemotePath { get; set; } = "";

    public RemoteDirectoryBookmark Clone() => (RemoteDirectoryBookmark)MemberwiseClone();
}
