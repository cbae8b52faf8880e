/*
 * Holds the sidebar's sorted session list and selection. Whenever the repository raises Changed,
 * it rebuilds the list and restores the selection by session Id.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using VelaShell.Core.Data;
using VelaShell.Core.Models;

namespace VelaShell.Presentation.ViewModels;

/// <summary>The session list at the side of the main window.</summary>
public sealed class SidebarViewModel : ReactiveObject
{
    private readonly ISessionRepository _repository;
    private bool _isVisible = true;

    public SidebarViewModel(ISessionRepository repository)
    {
        _repository = repository;
        repository.Changed += (_, _) => Reload();
        Reload();
    }

    public bool IsVisible { get => _isVisible; set => this.RaiseAndSetIfChanged(ref _isVisible, value); }
    public ObservableCollection<SessionProfile> Sessions { get; } = [];
    /// <summary>
    /// This holds plain objects. Selected keeps only the SessionProfile entries among them.
    /// </summary>
    public ObservableCollection<object> SelectedSessions { get; } = [];
    public IReadOnlyList<SessionProfile> Selected => SelectedSessions.OfType<SessionProfile>().ToList();

    private void Reload()
    {
        // The selection is remembered by Id, so the same sessions stay selected even when GetAll
        // returns new objects.
        var selected = Selected.Select(s => s.Id).ToHashSet();
        Sessions.Clear();
        // Sessions are sorted by group, then by display name within each group.
        foreach (var session in _repository.GetAll().OrderBy(s => s.Group).ThenBy(s => s.DisplayName))
            Sessions.Add(session);
        SelectedSessions.Clear();
        foreach (var session in Sessions.Where(s => selected.Contains(s.Id)))
            SelectedSessions.Add(session);
    }
}
