/*
 * Drives the session profile dialog from the main window: creating a session by hand, remembering
 * a prompted password, changing the port, refusing a session without a host, sharing a typed
 * group, and keeping a reference to a shared credential that no longer exists. Edit opens the
 * dialog, lets the caller fill its view model, presses the primary button and returns the saved
 * profile. Each test deletes the sessions it made.
 */
using Avalonia.Headless.XUnit;
using VelaShell.Core.Credentials;
using VelaShell.Core.Data;
using VelaShell.Core.Models;
using VelaShell.Docking;
using VelaShell.ViewModels;
using VelaShell.Views;

namespace VelaShell.Tests;

public class SessionDialogTests
{
    private static SessionProfile Edit(MainWindow window, SessionProfile? profile, Action<ProfileDialogViewModel> fill)
    {
        // EditSessionAsync is not awaited here. It stays pending while the dialog is open and
        // completes after the primary press.
        var saved = window.EditSessionAsync(profile);
        var (dialog, vm) = Loopback.Dialog<ProfileDialogViewModel>(window);
        fill(vm);
        Loopback.Press(dialog, primary: true);
        return Loopback.Await(saved)!;
    }

    [AvaloniaFact]
    public void A_session_made_by_hand_asks_for_its_password_remembers_it_and_an_edited_port_takes_effect()
    {
        var window = Loopback.MainWindow();
        var repository = Loopback.Service<ISessionRepository>();
        var profile = Edit(window, null, vm => (vm.Name, vm.Host, vm.Port, vm.Username) = ("by hand", Loopback.Host, Loopback.Port, Loopback.User));
        Assert.Contains(window.ViewModel().Sidebar.Sessions, s => s.Id == profile.Id);

        var connecting = window.ViewModel().Connect(profile);
        var (prompt, login) = Loopback.Dialog<LoginPromptViewModel>(window);
        (login.Password, login.RememberPassword) = (Loopback.Password, true);
        // RememberPassword stores the typed password in the repository, which the Find below
        // confirms.
        Loopback.Press(prompt, primary: true);
        Loopback.WaitUntil(() => !window.ViewModel().Workspace.Documents.Contains(connecting));
        Assert.Equal(Loopback.Password, repository.Find(profile.Id)!.Password);
        Assert.True(Loopback.Connect(window, repository.Find(profile.Id)!).IsConnected);

        // A free port with nothing listening makes the connect fail. Restoring the port makes it
        // succeed again, which proves the edited port is used.
        profile = Edit(window, repository.Find(profile.Id), vm => vm.Port = HostKeyAndAuthTests.FreePort());
        connecting = window.ViewModel().Connect(profile);
        Loopback.WaitUntil(() => connecting.HasError);
        profile = Edit(window, profile, vm => vm.Port = Loopback.Port);
        Assert.True(Loopback.Connect(window, profile).IsConnected);
        repository.Delete([profile.Id]);
    }

    [AvaloniaFact]
    public void A_session_without_a_host_is_refused_sessions_share_a_typed_group_and_a_deleted_shared_credential_stays_referenced()
    {
        var window = Loopback.MainWindow();
        var repository = Loopback.Service<ISessionRepository>();
        var saving = window.EditSessionAsync(null);
        var (dialog, empty) = Loopback.Dialog<ProfileDialogViewModel>(window);
        // Saving with no host keeps the same dialog and view model open with the host error, and
        // the dialog does not close.
        Loopback.Press(dialog, primary: true);
        var (again, refused) = Loopback.Dialog<ProfileDialogViewModel>(window);
        Assert.Same(empty, refused);
        Assert.Equal(VelaShell.Core.Resources.Strings.Get("Profile_ErrorHost"), refused.Error);
        (refused.Host, refused.Username, refused.GroupName) = ("10.0.0.1", "a", "lab");
        Loopback.Press(again, primary: true);
        var first = Loopback.Await(saving)!;
        var second = Edit(window, null, vm =>
        {
            // The lab group typed in the first dialog is offered as a group in the second dialog.
            Assert.Contains(vm.Groups, g => g.Name == "lab");
            (vm.Host, vm.Username, vm.GroupName) = ("10.0.0.2", "b", "lab");
        });
        Assert.Equal(["lab", "lab"], new[] { first, second }.Select(s => repository.Find(s.Id)!.Group));

        // This shared credential id is held by no store. The dialog shows no credential but keeps
        // the reference, and saving keeps it.
        var gone = CredentialReference.ForShared(Guid.NewGuid());
        second.Credential = gone;
        repository.Save([second]);
        var kept = Edit(window, second, vm =>
        {
            Assert.Null(vm.SelectedCredentialSource.Credential);
            Assert.Equal(gone, vm.SelectedCredentialSource.Reference);
            // Groups[0] holds the empty name, so the saved group becomes empty, as the assertion
            // after Edit shows.
            vm.GroupName = vm.Groups[0].Name;
        });
        Assert.Equal((gone, ""), (repository.Find(kept.Id)!.Credential, repository.Find(kept.Id)!.Group));
        repository.Delete([first.Id, second.Id]);
    }
}
