using System;
using System.Threading;
using System.Threading.Tasks;
using VelaShell.Core.Models;
using VelaShell.PluginSdk.Protocols;
using VelaShell.Services.Sftp;

namespace VelaShell.ViewModels;

/// <summary>Identifies one connected session exposed to the Dual-pane SFTP view.</summary>
public sealed record DualSftpEndpoint(SessionProfile Profile, Guid SessionId, SshSession Session, Func<Guid, CancellationToken, Task> DisconnectAsync)
{
    public ProtocolDescriptor Protocol { get; init; }
    /// <summary>
    /// Stays true unless an object initializer sets it false, so endpoints accept streamed uploads
    /// by default.
    /// </summary>
    public bool AcceptsStreamedUploads { get; init; } = true;
    /// <summary>
    /// Optional; null means this endpoint offers no protocol action hook.
    /// </summary>
    public Func<string, string, Task>? InvokeProtocolAction { get; init; }
}

/// <summary>Represents one breadcrumb segment in the Dual-pane path bar.</summary>
public sealed record BreadcrumbSegment(string Name, string Path);

/// <summary>A remote file pane: a server's files over SFTP.</summary>
public sealed class SftpPaneViewModel(SftpFileSystem files, AppSettings settings)
    : FileListViewModel(files, settings, files.Client.WorkingDirectory)
{
    public SftpFileSystem Remote { get; } = files;
}
