using System;
using ReactiveUI;
using VelaShell.Core.Models;

namespace VelaShell.ViewModels;

/// <summary>
/// One directory-sync bookmark pair (local directory ↔ remote directory):
/// the pure <see cref="RemoteDirectoryBookmark"/> data plus change notifications,
/// so bindings re-read edits.
/// </summary>
public sealed class DirectoryBookmarkViewModel : ReactiveObject
{
    private RemoteDirectoryBookmark _bookmark;

    public DirectoryBookmarkViewModel(RemoteDirectoryBookmark bookmark)
    {
        // Cloned so later edits to the caller's object can't change what bindings show without a
        // notification.
        _bookmark = bookmark?.Clone() ?? throw new ArgumentNullException(nameof(bookmark));
    }

    public Guid Id => _bookmark.Id;
    public string Name => _bookmark.Name;
    public string LocalPath => _bookmark.LocalPath;
    public string RemotePath => _bookmark.RemotePath;

    /// <summary>A detached copy of the current data, for persisting.</summary>
    public RemoteDirectoryBookmark Snapshot => _bookmark.Clone();

    internal void Update(RemoteDirectoryBookmark bookmark)
    {
        ArgumentNullException.ThrowIfNull(bookmark);

        // All four notifications fire, Id included, because the replacement may carry a different
        // Id.
        _bookmark = bookmark.Clone();
        this.RaisePropertyChanged(nameof(Id));
        this.RaisePropertyChanged(nameof(Name));
        this.RaisePropertyChanged(nameof(LocalPath));
        this.RaisePropertyChanged(nameof(RemotePath));
    }
}
