namespace VelaShell.PluginSdk.Protocols;

/// <summary>The protocol a dual-pane endpoint speaks, by name.</summary>
public sealed record ProtocolDescriptor(string Name)
{
    public static readonly ProtocolDescriptor Sftp = new("sftp");
}
