// Stand-in for the DevExpress.Mvvm namespaces (DevExpress WinForms, not served by any package
// registry). Files import them but use none of their types; these types only make the namespaces exist.
namespace DevExpress.Mvvm
{
    public static class MvvmNamespace
    {
    }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    public static class MvvmDataAnnotationsNamespace
    {
    }
}
