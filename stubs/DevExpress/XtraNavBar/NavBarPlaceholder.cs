// Stand-in for the DevExpress XtraNavBar namespace (DevExpress WinForms, not served by any package
// registry). The project only imports the namespace and uses no type from it.
namespace DevExpress.XtraNavBar
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class NavBarNamespacePlaceholder
    {
    }
}
