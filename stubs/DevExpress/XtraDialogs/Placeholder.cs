// Stand-in for the DevExpress.XtraDialogs namespace (DevExpress WinForms, not served by any package
// registry). Files import it but use none of its types (XtraFolderBrowserDialog is in
// DevExpress.XtraEditors); this type only makes the namespace exist.
namespace DevExpress.XtraDialogs
{
    public static class XtraDialogsNamespace
    {
    }
}
