using ReactiveUI;
using ReactiveUI.Primitives;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Core.Resources;

namespace VelaShell.ViewModels;

/// <summary>Changes the user name, port, authentication or jump host of several saved sessions at once.</summary>
public sealed class SessionBatchEditViewModel : ReactiveObject
{
    private readonly IReadOnlyList<SessionProfile> _sessions;
    private readonly ISessionRepository _repository;
    private bool _changeUsername, _changePort, _changeAuth, _changeJumpHost, _showPassword, _isBusy;
    private string _username = "";
    private decimal? _port = 22;
    private SessionBatchAuthKind _authKind = SessionBatchAuthKind.Password;
    private CredentialSourceOption? _selectedCredential;
    private string? _password, _privateKeyPath, _statusText, _errorMessage;
    private string _passphrase = "";
    private GroupOption? _selectedJumpHost;

    public SessionBatchEditViewModel(IReadOnlyList<SessionProfile> sessions, ISessionRepository repository, ISharedCredentialStore credentials)
    {
        _sessions = sessions;
        _repository = repository;
        Credentials = credentials.GetAll().Select(CredentialSourceOption.Shared).ToList();
        _selectedCredential = Credentials.FirstOrDefault();
        var chosen = sessions.Select(s => s.Id).ToHashSet();
        JumpHostOptions = [new GroupOption(null, Strings.Get("BatchEdit_NoJumpHost")),
            .. repository.GetAll().Where(s => !chosen.Contains(s.Id)).Select(s => new GroupOption(s.Id, s.DisplayName))];
        _selectedJumpHost = JumpHostOptions[0];
        SetAuthKindCommand = ReactiveCommand.Create<SessionBatchAuthKind>(kind =>
        {
            _authKind = kind;
            foreach (var name in new[] { nameof(IsSharedAuth), nameof(IsPasswordAuth), nameof(IsKeyAuth), nameof(IsAgentAuth) })
                this.RaisePropertyChanged(name);
            OnEdited();
        });
        ApplyCommand = ReactiveCommand.Create(Apply,
            this.WhenAnyValue(x => x.ValidationError, x => x.HasAnyChange, x => x.IsBusy, (error, change, busy) => error.Length == 0 && change && !busy));
        CancelCommand = ReactiveCommand.Create(() => { });
    }

    public string Title => Strings.Get("BatchEdit_Title");
    public string SelectionSummary => Strings.Format("BatchEdit_Summary", _sessions.Count, string.Join(", ", _sessions.Select(s => s.DisplayName)));

    public bool ChangeUsername { get => _changeUsername; set { this.RaiseAndSetIfChanged(ref _changeUsername, value); OnEdited(); } }
    public string Username { get => _username; set { this.RaiseAndSetIfChanged(ref _username, value); OnEdited(); } }
    public bool ChangePort { get => _changePort; set { this.RaiseAndSetIfChanged(ref _changePort, value); OnEdited(); } }
    public decimal? Port { get => _port; set { this.RaiseAndSetIfChanged(ref _port, value); OnEdited(); } }
    public bool ChangeAuth { get => _changeAuth; set { this.RaiseAndSetIfChanged(ref _changeAuth, value); OnEdited(); } }
    public bool IsSharedAuth => _authKind == SessionBatchAuthKind.Shared;
    public bool IsPasswordAuth => _authKind == SessionBatchAuthKind.Password;
    public bool IsKeyAuth => _authKind == SessionBatchAuthKind.Key;
    public bool IsAgentAuth => _authKind == SessionBatchAuthKind.Agent;
    public ReactiveCommand<SessionBatchAuthKind, RxVoid> SetAuthKindCommand { get; }
    public IReadOnlyList<CredentialSourceOption> Credentials { get; }
    public bool HasCredentials => Credentials.Count > 0;
    public CredentialSourceOption? SelectedCredential { get => _selectedCredential; set { this.RaiseAndSetIfChanged(ref _selectedCredential, value); OnEdited(); } }
    public string? Password { get => _password; set => this.RaiseAndSetIfChanged(ref _password, value); }
    public bool ShowPassword { get => _showPassword; set => this.RaiseAndSetIfChanged(ref _showPassword, value); }
    public string? PrivateKeyPath { get => _privateKeyPath; set { this.RaiseAndSetIfChanged(ref _privateKeyPath, value); OnEdited(); } }
    public string Passphrase { get => _passphrase; set => this.RaiseAndSetIfChanged(ref _passphrase, value); }
    public bool ChangeJumpHost { get => _changeJumpHost; set { this.RaiseAndSetIfChanged(ref _changeJumpHost, value); OnEdited(); } }
    public IReadOnlyList<GroupOption> JumpHostOptions { get; }
    public GroupOption? SelectedJumpHost { get => _selectedJumpHost; set { this.RaiseAndSetIfChanged(ref _selectedJumpHost, value); OnEdited(); } }
    public string? StatusText { get => _statusText; private set => this.RaiseAndSetIfChanged(ref _statusText, value); }
    public string? ErrorMessage { get => _errorMessage; private set => this.RaiseAndSetIfChanged(ref _errorMessage, value); }
    public bool IsBusy { get => _isBusy; private set => this.RaiseAndSetIfChanged(ref _isBusy, value); }
    public bool HasAnyChange => ChangeUsername || ChangePort || ChangeAuth || ChangeJumpHost;

    public string ValidationError =>
        ChangeUsername && string.IsNullOrWhiteSpace(Username) ? Strings.Get("BatchEdit_ErrorUsername")
        : ChangePort && Port is not (>= 1 and <= 65535) ? Strings.Get("BatchEdit_ErrorPort")
        : ChangeAuth && IsSharedAuth && SelectedCredential?.Credential is null ? Strings.Get("BatchEdit_ErrorCredential")
        : ChangeAuth && IsKeyAuth && string.IsNullOrWhiteSpace(PrivateKeyPath) ? Strings.Get("BatchEdit_ErrorKeyFile")
        : "";

    public ReactiveCommand<RxVoid, RxVoid> ApplyCommand { get; }
    public ReactiveCommand<RxVoid, RxVoid> CancelCommand { get; }

    private void Apply()
    {
        IsBusy = true;
        StatusText = Strings.Format("BatchEdit_Saving", _sessions.Count);
        try
        {
            _repository.Save(_sessions.Select(Edited).ToList());
            StatusText = null;
        }
        catch (IOException ex)
        {
            ErrorMessage = ex.Message;
            throw;
        }
        finally
        {
            IsBusy = false;
        }
    }

    private SessionProfile Edited(SessionProfile original)
    {
        var session = original.Clone();
        if (ChangeUsername)
            session.Username = Username.Trim();
        if (ChangePort)
            session.Port = (int)Port!.Value;
        if (ChangeJumpHost)
            session.JumpHostId = SelectedJumpHost?.Id;
        if (ChangeAuth)
        {
            session.Credential = IsSharedAuth ? SelectedCredential?.Reference : null;
            session.AuthMethod = _authKind switch
            {
                SessionBatchAuthKind.Key => AuthMethod.PrivateKey,
                SessionBatchAuthKind.Agent => AuthMethod.Agent,
                SessionBatchAuthKind.Shared => SelectedCredential?.Credential?.PrivateKeyPath is { Length: > 0 } ? AuthMethod.PrivateKey : AuthMethod.Password,
                _ => AuthMethod.Password
            };
            if (IsPasswordAuth && !string.IsNullOrEmpty(Password))
                session.Password = Password;
            if (IsKeyAuth)
                (session.PrivateKeyPath, session.PrivateKeyPassphrase) = (PrivateKeyPath, Passphrase.Length > 0 ? Passphrase : null);
        }
        return session;
    }

    private void OnEdited()
    {
        this.RaisePropertyChanged(nameof(HasAnyChange));
        this.RaisePropertyChanged(nameof(ValidationError));
    }
}
