namespace VelaShell.Resources;

/// <summary>Typed access to the keys that code reads as properties.</summary>
public static class Strings
{
    public static string SetTransfer_BrowseDownloadDlgTitle => Core.Resources.Strings.Get(nameof(SetTransfer_BrowseDownloadDlgTitle));
    public static string TransferEditorDlgTitle => Core.Resources.Strings.Get(nameof(TransferEditorDlgTitle));
    public static string TransferEditorFilter => Core.Resources.Strings.Get(nameof(TransferEditorFilter));
}
