// Stand-in for the DevExpress.Xpo namespaces (DevExpress eXpress Persistent Objects, not served by any
// package registry). Files import them but use none of their types; these types only make the
// namespaces exist.
namespace DevExpress.Xpo
{
    public static class XpoNamespace
    {
    }
}

namespace DevExpress.Xpo.Logger
{
    public static class XpoLoggerNamespace
    {
    }
}

namespace DevExpress.Xpo.Metadata.Helpers
{
    public static class XpoMetadataHelpersNamespace
    {
    }
}
