// Stand-in for DevExpress.XtraEditors.Registrator (DevExpress WinForms, not served by any package
// registry): the registry that links an editor name to its control, repository item, view info
// and painter types. Editors look up their repository item type here by EditorTypeName.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.Registrator
{
    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter,
            bool designTimeVisible, Image image)
        {
            Name = name;
            EditorType = editorType;
            PropertiesType = propertiesType;
            ViewInfoType = viewInfoType;
            Painter = painter;
            DesignTimeVisible = designTimeVisible;
            Image = image;
        }

        public string Name { get; }

        public Type EditorType { get; }

        public Type PropertiesType { get; }

        public Type ViewInfoType { get; }

        public BaseEditPainter Painter { get; }

        public bool DesignTimeVisible { get; }

        public Image Image { get; }
    }

    public class EditorClassInfoCollection
    {
        private readonly Dictionary<string, EditorClassInfo> editors = new Dictionary<string, EditorClassInfo>();

        /// <summary>Registers an editor; a later registration under the same name replaces the earlier one.</summary>
        public void Add(EditorClassInfo info)
        {
            lock (editors)
                editors[info.Name] = info;
        }

        public EditorClassInfo this[string name]
        {
            get
            {
                lock (editors)
                    return name != null && editors.TryGetValue(name, out var info) ? info : null;
            }
        }
    }

    public class EditorRegistrationInfo
    {
        public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();

        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UserRepositoryItemAttribute : Attribute
    {
        public UserRepositoryItemAttribute(string registerMethodName)
        {
            RegisterMethodName = registerMethodName;
        }

        public string RegisterMethodName { get; }
    }
}
