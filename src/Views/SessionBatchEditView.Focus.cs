/*
 * When the window opens, FocusFirstInputAsync runs fire-and-forget, tagged with the handler's
 * name.
 */
namespace VelaShell.Views;

public partial class SessionBatchEditView
{
    private void OnOpened(object? sender, EventArgs e) =>
        Services.FireAndForget.Run(() => this.FocusFirstInputAsync(), nameof(OnOpened));
}
