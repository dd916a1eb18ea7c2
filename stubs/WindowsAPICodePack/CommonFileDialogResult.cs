// Stand-in for the Microsoft.WindowsAPICodePack.Dialogs namespace (Windows API Code Pack, not served by the
// package registry here). Talon files import the namespace but use none of its members; this result type of
// the common file dialogs lets the import resolve.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How a common file dialog was closed.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }
}
