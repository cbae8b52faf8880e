using System.Net;
using ReactiveUI;
using VelaShell.Core.Models;

namespace VelaShell.ViewModels;

/// <summary>The login prompt of a connect: what the session lacks, or what the server refused, typed in.</summary>
public sealed class LoginPromptViewModel : LoginFieldsViewModel
{
    public LoginPromptViewModel(SessionProfile profile, string username, string? error)
    {
        (Username, AuthMethodIndex, PrivateKeyPath, Error) = (username, (int)profile.AuthMethod, profile.PrivateKeyPath, error);
        IsSharedCredential = profile.Credential is not null;
    }

    public string? Error { get; }
    public bool IsSharedCredential { get; }
    public string Username { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public bool RememberPassword { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public bool UpdateSharedCredential { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public AuthenticationResult ToResult() => new(Username, (AuthMethod)AuthMethodIndex,
        Password is null ? null : new NetworkCredential("", Password).SecurePassword, PrivateKeyPath, PrivateKeyPassphrase, null,
        RememberPassword, IsSharedCredential && UpdateSharedCredential);
}

/// <summary>The login fields that the session dialog and the login prompt share: the method and its secret.</summary>
public abstract class LoginFieldsViewModel : ReactiveObject
{
    /// <summary>0 password, 1 key file, 2 agent.</summary>
    public int AuthMethodIndex
    {
        get;
        set
        {
            this.RaiseAndSetIfChanged(ref field, Math.Max(0, value));
            this.RaisePropertyChanged(nameof(IsPasswordAuth));
            this.RaisePropertyChanged(nameof(IsKeyAuth));
        }
    }
    public bool IsPasswordAuth => AuthMethodIndex == 0;
    public bool IsKeyAuth => AuthMethodIndex == 1;
    public string? Password { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string? PrivateKeyPath { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public string? PrivateKeyPassphrase { get; set => this.RaiseAndSetIfChanged(ref field, value); }
}
