// Stand-in for the DevExpress XtraBars.Ribbon namespace (DevExpress WinForms, not served by any package
// registry). The built files only import the namespace; the ribbon window (MainFormRS) that uses its
// types is left out of the build.
namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class RibbonNamespacePlaceholder
    {
    }
}
