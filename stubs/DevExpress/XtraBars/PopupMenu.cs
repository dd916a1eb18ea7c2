// Stand-in for DevExpress XtraBars PopupMenu and PopupControlContainer (DevExpress WinForms, not served
// by any package registry). PopupMenu shows its item links in a Windows Forms ContextMenuStrip;
// PopupControlContainer is a panel shown in a ToolStripDropDown.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraBars
{
    /// <summary>A context menu made of bar item links.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip _strip;

        public PopupMenu()
        {
            ItemLinks = new BarItemLinkCollection(null);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public PopupMenu(IContainer container) : this()
        {
            container?.Add(this);
        }

        public PopupMenu(BarManager manager) : this()
        {
            Manager = manager;
        }

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public MenuDrawMode MenuDrawMode { get; set; }
        public bool Visible => _strip != null && _strip.Visible;

        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public event CancelEventHandler BeforePopup;

        public BarItemLink AddItem(BarItem item)
        {
            return ItemLinks.Add(item);
        }

        /// <summary>Shows the menu at a screen position.</summary>
        public void ShowPopup(Point screenPoint)
        {
            var cancel = new CancelEventArgs();
            BeforePopup?.Invoke(this, cancel);
            if (cancel.Cancel)
                return;
            _strip?.Dispose();
            _strip = new ContextMenuStrip();
            if (MenuDrawMode == MenuDrawMode.LargeImagesText || MenuDrawMode == MenuDrawMode.LargeImagesTextDescription)
                _strip.ImageScalingSize = new Size(32, 32);
            foreach (BarItemLink link in ItemLinks)
                _strip.Items.AddRange(link.BuildStripItems(true, false));
            _strip.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            Popup?.Invoke(this, EventArgs.Empty);
            _strip.Show(screenPoint);
        }

        public void ShowPopup(BarManager manager, Point screenPoint)
        {
            Manager = manager;
            ShowPopup(screenPoint);
        }

        public void HidePopup()
        {
            _strip?.Close();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _strip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A panel of controls that drops down from a bar button.</summary>
    public class PopupControlContainer : UserControl, ISupportInitialize
    {
        private ToolStripDropDown _dropDown;
        private BorderStyles _borderStyle = BorderStyles.Default;

        public PopupControlContainer()
        {
            Visible = false;
        }

        public PopupControlContainer(IContainer container) : this()
        {
        }

        public BarManager Manager { get; set; }
        /// <summary>
        /// ShowCloseButton and ShowSizeGrip are only stored in this stub, so the drop-down gets
        /// neither a close button nor a size grip; DevExpress adds these to the popup window when
        /// they are set.
        /// </summary>
        public bool ShowCloseButton { get; set; }
        public bool ShowSizeGrip { get; set; }

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set
            {
                _borderStyle = value;
                // Every value other than NoBorder gives the same single-line border here, whereas
                // DevExpress draws each BorderStyles value in its own way.
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;

        /// <summary>Shows the container at a screen position.</summary>
        public void ShowPopup(Point screenPoint)
        {
            var cancel = new CancelEventArgs();
            BeforePopup?.Invoke(this, cancel);
            if (cancel.Cancel)
                return;
            if (_dropDown == null)
            {
                _dropDown = new ToolStripDropDown { Padding = System.Windows.Forms.Padding.Empty };
                Parent?.Controls.Remove(this);
                Visible = true;
                _dropDown.Items.Add(new ToolStripControlHost(this) { Margin = System.Windows.Forms.Padding.Empty, Padding = System.Windows.Forms.Padding.Empty, AutoSize = false, Size = Size });
                _dropDown.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            }

            Popup?.Invoke(this, EventArgs.Empty);
            _dropDown.Show(screenPoint);
        }

        public void ShowPopup(BarManager manager, Point screenPoint)
        {
            Manager = manager;
            ShowPopup(screenPoint);
        }

        public void HidePopup()
        {
            _dropDown?.Close();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
