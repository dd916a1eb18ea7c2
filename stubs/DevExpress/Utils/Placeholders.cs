// Stand-in for DevExpress namespaces that files import but use no type from (DevExpress WinForms,
// not served by any package registry); these types only make the namespaces exist.
namespace DevExpress.Utils.CommonDialogs
{
    public static class UtilsCommonDialogsNamespace
    {
    }
}

namespace DevExpress.Utils.Extensions
{
    public static class UtilsExtensionsNamespace
    {
    }
}

namespace DevExpress.Utils.MVVM
{
    public static class UtilsMvvmNamespace
    {
    }
}

namespace DevExpress.Utils.Serializing
{
    public static class UtilsSerializingNamespace
    {
    }
}

namespace DevExpress.Data.Access
{
    public static class DataAccessNamespace
    {
    }
}

namespace DevExpress.Map.Initializer
{
    public static class MapInitializerNamespace
    {
    }
}

namespace DevExpress.Map.Kml.Model
{
    public static class MapKmlModelNamespace
    {
    }
}

namespace DevExpress.XtraEditors.Behaviors
{
    public static class XtraEditorsBehaviorsNamespace
    {
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public static class XtraEditorsDXErrorProviderNamespace
    {
    }
}
