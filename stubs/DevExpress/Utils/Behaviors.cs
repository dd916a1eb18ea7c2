// Stand-in for DevExpress.Utils.Behaviors and Behaviors.Common (DevExpress WinForms, not served by
// any package registry). OpenFolderBehavior on a ButtonEdit: pressing the edit's button lets the
// user pick a folder (Windows Forms FolderBrowserDialog) and puts its path into the edit.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.Utils.Behaviors
{
    public abstract class Behavior
    {
        internal abstract void Attach(Control control);
    }

    public class BehaviorManager : Component, ISupportInitialize
    {
        public BehaviorManager()
        {
        }

        public BehaviorManager(IContainer container)
        {
            container?.Add(this);
        }

        public void SetBehaviors(Control control, Behavior[] behaviors)
        {
            foreach (var behavior in behaviors)
                behavior?.Attach(control);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.Utils.Behaviors.Common
{
    public enum FileIconSize
    {
        Small,
        Large
    }

    public enum CompletionMode
    {
        Directory,
        File,
        DirectoryAndFile
    }

    public enum FolderBrowserStyle
    {
        Default,
        Classic
    }

    /// <summary>The kind of editor the behaviour is for (a ButtonEdit).</summary>
    public class OpenFolderBehaviorSourceForButtonEdit
    {
    }

    public class OpenFolderBehavior : Behavior
    {
        private OpenFolderBehavior()
        {
        }

        public static Behavior Create(Type behaviorSourceType, bool showIcon, FileIconSize iconSize, object glyphSize, object filter,
            CompletionMode completionMode, object textChanged, FolderBrowserStyle folderBrowserStyle)
        {
            return new OpenFolderBehavior();
        }

        internal override void Attach(Control control)
        {
            if (!(control is ButtonEdit edit))
                return;
            edit.ButtonClick += (s, e) =>
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = edit.Text })
                    if (dialog.ShowDialog(edit.FindForm()) == DialogResult.OK)
                        edit.Text = dialog.SelectedPath;
            };
        }
    }
}
