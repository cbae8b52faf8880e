using ReactiveUI;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;

namespace VelaShell.ViewModels;

/// <summary>The new and edit session dialog: one session's name, group, address, credential and jump host.</summary>
public sealed class ProfileDialogViewModel : LoginFieldsViewModel
{
    private readonly SessionProfile _profile;
    private readonly ISessionRepository _repository;

    public ProfileDialogViewModel(SessionProfile? profile, ISessionRepository repository, ISharedCredentialStore credentials)
    {
        _profile = profile?.Clone() ?? new SessionProfile();
        _repository = repository;
        var saved = repository.GetAll();
        Groups = [new GroupOption(null, Strings.Get("Profile_NoGroup")),
            .. saved.Select(s => s.Group).Where(g => g.Length > 0).Distinct().Order().Select(g => new GroupOption(Guid.NewGuid(), g))];
        CredentialSources = [CredentialSourceOption.Inline(), .. credentials.GetAll().Select(CredentialSourceOption.Shared)];
        if (_profile.Credential is { } reference && CredentialSources.All(c => c.Reference != reference))
            CredentialSources = [.. CredentialSources, CredentialSourceOption.Missing(reference)];
        JumpHostOptions = [new GroupOption(null, Strings.Get("BatchEdit_NoJumpHost")),
            .. saved.Where(s => s.Id != _profile.Id).Select(s => new GroupOption(s.Id, s.DisplayName))];
        SelectedCredentialSource = CredentialSources.First(c => c.Reference == _profile.Credential);
        SelectedJumpHost = JumpHostOptions.FirstOrDefault(j => j.Id == _profile.JumpHostId) ?? JumpHostOptions[0];
        (Name, GroupName, Host, Port, Username) = (_profile.Name, _profile.Group, _profile.Host, _profile.Port, _profile.Username);
        (AuthMethodIndex, Password, PrivateKeyPath, PrivateKeyPassphrase) =
            ((int)_profile.AuthMethod, _profile.Password, _profile.PrivateKeyPath, _profile.PrivateKeyPassphrase);
    }

    public string Name { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";

    /// <summary>The group typed or picked; the "no group" entry means none.</summary>
    public string? GroupName { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public IReadOnlyList<GroupOption> Groups { get; }
    public string Host { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";
    public decimal? Port { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string Username { get; set => this.RaiseAndSetIfChanged(ref field, value); } = "";

    public IReadOnlyList<CredentialSourceOption> CredentialSources { get; }
    public CredentialSourceOption SelectedCredentialSource
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, value ?? CredentialSources[0]);
            this.RaisePropertyChanged(nameof(IsInline));
        }
    } = null!;
    public bool IsInline => SelectedCredentialSource.Reference is null;


    public IReadOnlyList<GroupOption> JumpHostOptions { get; }
    public GroupOption? SelectedJumpHost { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public string ValidationError =>
        string.IsNullOrWhiteSpace(Host) ? Strings.Get("Profile_ErrorHost")
        : Port is not (>= 1 and <= 65535) ? Strings.Get("BatchEdit_ErrorPort")
        : IsInline && string.IsNullOrWhiteSpace(Username) ? Strings.Get("BatchEdit_ErrorUsername")
        : "";

    /// <summary>Why the last Save did not save; empty before it and after a good one.</summary>
    public string Error { get; private set => this.RaiseAndSetIfChanged(ref field, value); } = "";

    /// <summary>Writes the session through the repository; null with the reason in ValidationError when it can't be saved.</summary>
    public SessionProfile? Save()
    {
        Error = ValidationError;
        if (Error.Length > 0)
            return null;
        var group = (GroupName ?? "").Trim();
        _profile.Name = Name.Trim();
        _profile.Group = group == Groups[0].Name ? "" : group;
        (_profile.Host, _profile.Port, _profile.Username) = (Host.Trim(), (int)Port!.Value, Username.Trim());
        _profile.Credential = SelectedCredentialSource.Reference;
        (_profile.AuthMethod, _profile.Password, _profile.PrivateKeyPath, _profile.PrivateKeyPassphrase) =
            ((AuthMethod)AuthMethodIndex, Password, PrivateKeyPath, PrivateKeyPassphrase);
        _profile.JumpHostId = SelectedJumpHost?.Id;
        _repository.Save([_profile]);
        return _profile;
    }
}
