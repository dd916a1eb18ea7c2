// Stand-in for DevExpress XtraBars.Docking (DevExpress WinForms, not served by any package registry).
// A DockPanel is a Windows Forms Panel docked at a side of the form, with a caption strip and a
// ControlContainer that holds its content. Visibility maps onto showing or hiding it; an
// auto-hidden panel sits in an AutoHideContainer at its side as a caption tab that opens and
// closes the panel when clicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle
    {
        Float,
        Top,
        Bottom,
        Left,
        Right,
        Fill
    }

    public enum DockVisibility
    {
        Visible,
        Hidden,
        AutoHide
    }

    public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);

    public class DockPanelEventArgs : EventArgs
    {
        public DockPanelEventArgs(DockPanel panel)
        {
            Panel = panel;
        }

        public DockPanel Panel { get; }
    }

    /// <summary>
    /// In this stub, only each panel's Options.ShowCloseButton is read. These manager-wide options
    /// (close, auto-hide and maximize buttons, FloatOnDblClick, HidePanelsImmediately) are never
    /// read, whereas DevExpress applies them to every panel it manages.
    /// </summary>
    public class DockingOptions
    {
        public Helpers.HidePanelsImmediatelyMode HidePanelsImmediately { get; set; }
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
    }

    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool AllowDockFill { get; set; } = true;
    }

    /// <summary>Content area of a dock panel.</summary>
    public class ControlContainer : Panel
    {
        public ControlContainer()
        {
            Dock = DockStyle.Fill;
        }
    }

    /// <summary>Strip at a side of the form that holds auto-hidden panels as caption tabs.</summary>
    public class AutoHideContainer : Panel
    {
        private const int TabSize = 22;
        private readonly FlowLayoutPanel _tabs;

        public AutoHideContainer()
        {
            _tabs = new FlowLayoutPanel { AutoSize = false, WrapContents = false };
            base.Controls.Add(_tabs);
            ControlAdded += (s, e) => Arrange();
            ControlRemoved += (s, e) => Arrange();
            DockChanged += (s, e) => Arrange();
        }

        internal IEnumerable<DockPanel> Panels => Controls.OfType<DockPanel>();

        /// <summary>Shows the tabs of the panels and the opened panel, if any.</summary>
        internal void Arrange()
        {
            if (_tabs == null)
                return;
            bool horizontal = Dock == DockStyle.Top || Dock == DockStyle.Bottom;
            _tabs.FlowDirection = horizontal ? FlowDirection.LeftToRight : FlowDirection.TopDown;
            _tabs.Controls.Clear();
            DockPanel opened = null;
            foreach (DockPanel panel in Panels.ToList())
            {
                var tab = new Button { Text = panel.Text, AutoSize = true, FlatStyle = FlatStyle.Flat, Tag = panel, Height = TabSize - 2 };
                tab.Click += (s, e) => Toggle((DockPanel)((Button)s).Tag);
                _tabs.Controls.Add(tab);
                if (panel.Opened)
                    opened = panel;
            }

            _tabs.Dock = horizontal ? (Dock == DockStyle.Bottom ? DockStyle.Bottom : DockStyle.Top) : (Dock == DockStyle.Right ? DockStyle.Right : DockStyle.Left);
            if (horizontal)
                _tabs.Height = TabSize;
            else
                _tabs.Width = TabSize * 4;
            foreach (DockPanel panel in Panels)
            {
                panel.Visible = panel == opened;
                if (panel == opened)
                {
                    panel.SetBaseDock(DockStyle.Fill);
                    panel.BringToFront();
                }
            }

            int extent = opened == null ? 0 : (horizontal ? opened.OriginalSize.Height : opened.OriginalSize.Width);
            if (extent <= 0 && opened != null)
                extent = 200;
            if (horizontal)
                Height = TabSize + extent;
            else
                Width = _tabs.Width + extent;
            Visible = Panels.Any();
        }

        private void Toggle(DockPanel panel)
        {
            bool open = !panel.Opened;
            foreach (DockPanel other in Panels)
                other.Opened = false;
            panel.Opened = open;
            Arrange();
        }
    }

    /// <summary>A dockable panel.</summary>
    public class DockPanel : Panel
    {
        private readonly Label _caption;
        private readonly Button _closeButton;
        private DockingStyle _dock = DockingStyle.Left;
        private DockVisibility _visibility = DockVisibility.Visible;

        public DockPanel()
        {
            Options = new DockPanelOptions();
            _closeButton = new Button { Text = "×", Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.Flat };
            _closeButton.Click += (s, e) =>
            {
                var args = new DockPanelCancelEventArgs(this);
                ClosingPanel?.Invoke(this, args);
                if (!args.Cancel)
                {
                    Visibility = DockVisibility.Hidden;
                    ClosedPanel?.Invoke(this, new DockPanelEventArgs(this));
                }
            };
            _caption = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.ControlDark, ForeColor = SystemColors.ControlLightLight };
            _caption.Controls.Add(_closeButton);
            base.Controls.Add(_caption);
            ID = Guid.NewGuid();
        }

        public DockPanel(DockManager manager) : this()
        {
            DockManager = manager;
        }

        public DockManager DockManager { get; set; }
        public DockPanelOptions Options { get; }
        public Guid ID { get; set; }
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public Size FloatSize { get; set; }
        public Point FloatLocation { get; set; }
        public string Hint { get; set; }
        public Image Image { get; set; }

        /// <summary>Set while an auto-hidden panel is slid out of its container.</summary>
        internal bool Opened { get; set; }

        public event DockPanelCancelEventHandler ClosingPanel;
        public event DockPanelEventHandler ClosedPanel;
        public event EventHandler VisibilityChanged;

        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                if (_caption != null)
                    _caption.Text = value;
                (Parent as AutoHideContainer)?.Arrange();
            }
        }

        /// <summary>The side the panel is docked to.</summary>
        public new DockingStyle Dock
        {
            get => _dock;
            set
            {
                _dock = value;
                if (!(Parent is AutoHideContainer))
                    SetBaseDock(ToDockStyle(value));
            }
        }

        /// <summary>The container of the panel's controls.</summary>
        public ControlContainer ControlContainer
        {
            get
            {
                ControlContainer container = Controls.OfType<ControlContainer>().FirstOrDefault();
                if (container == null)
                {
                    container = new ControlContainer();
                    Controls.Add(container);
                    container.BringToFront();
                }

                return container;
            }
        }

        public DockVisibility Visibility
        {
            get => _visibility;
            set
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() => Visibility = value));
                    return;
                }

                if (_visibility == value)
                    return;
                _visibility = value;
                ApplyVisibility();
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows the panel.</summary>
        public new void Show()
        {
            Visibility = DockVisibility.Visible;
        }

        /// <summary>Hides the panel.</summary>
        public new void Hide()
        {
            Visibility = DockVisibility.Hidden;
        }

        public void Close()
        {
            Visibility = DockVisibility.Hidden;
        }

        internal void SetBaseDock(DockStyle dock)
        {
            base.Dock = dock;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent is AutoHideContainer)
                _visibility = DockVisibility.AutoHide;
            else
                SetBaseDock(ToDockStyle(_dock));
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Content goes below the caption strip.
            if (e.Control is ControlContainer)
                e.Control.BringToFront();
        }

        private void ApplyVisibility()
        {
            if (_closeButton != null)
                _closeButton.Visible = Options.ShowCloseButton;
            switch (_visibility)
            {
                case DockVisibility.Visible:
                    if (Parent is AutoHideContainer hide)
                    {
                        // The panel leaves its auto-hide container for the form.
                        Control form = hide.Parent;
                        hide.Controls.Remove(this);
                        hide.Arrange();
                        if (form != null)
                        {
                            form.Controls.Add(this);
                            int index = form.Controls.GetChildIndex(hide);
                            form.Controls.SetChildIndex(this, index);
                        }
                    }

                    // A hidden panel that was never placed on the form is docked to it now.
                    if (Parent == null)
                        DockManager?.Form?.Controls.Add(this);
                    SetBaseDock(ToDockStyle(_dock));
                    base.Visible = true;
                    break;
                case DockVisibility.Hidden:
                    Opened = false;
                    base.Visible = false;
                    (Parent as AutoHideContainer)?.Arrange();
                    break;
                case DockVisibility.AutoHide:
                    if (!(Parent is AutoHideContainer))
                    {
                        AutoHideContainer container = DockManager?.GetAutoHideContainer(_dock);
                        if (container != null)
                        {
                            Parent?.Controls.Remove(this);
                            container.Controls.Add(this);
                        }
                    }

                    Opened = false;
                    (Parent as AutoHideContainer)?.Arrange();
                    break;
            }
        }

        private static DockStyle ToDockStyle(DockingStyle style)
        {
            switch (style)
            {
                case DockingStyle.Top: return DockStyle.Top;
                case DockingStyle.Bottom: return DockStyle.Bottom;
                case DockingStyle.Left: return DockStyle.Left;
                case DockingStyle.Right: return DockStyle.Right;
                case DockingStyle.Fill: return DockStyle.Fill;
                // DockingStyle.Float becomes DockStyle.None, so a floating panel here stays a
                // child of the form at its current bounds. DevExpress shows a floating panel in a
                // float window of its own.
                default: return DockStyle.None;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (_closeButton != null)
                _closeButton.Visible = Options.ShowCloseButton;
            base.OnLayout(levent);
        }
    }

    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);

    public class DockPanelCancelEventArgs : DockPanelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel) : base(panel)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>A list of dock panels kept by the manager.</summary>
    public class DockPanelCollection : IEnumerable<DockPanel>
    {
        private readonly List<DockPanel> _panels = new List<DockPanel>();
        private readonly DockManager _manager;

        internal DockPanelCollection(DockManager manager)
        {
            _manager = manager;
        }

        public int Count => _panels.Count;
        public DockPanel this[int index] => _panels[index];

        public void Add(DockPanel panel)
        {
            panel.DockManager = _manager;
            if (!_panels.Contains(panel))
                _panels.Add(panel);
        }

        public void AddRange(DockPanel[] panels)
        {
            foreach (DockPanel panel in panels)
                Add(panel);
        }

        public void Remove(DockPanel panel) => _panels.Remove(panel);

        public IEnumerator<DockPanel> GetEnumerator() => _panels.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _panels.GetEnumerator();
    }

    public class AutoHideContainerCollection : IEnumerable<AutoHideContainer>
    {
        private readonly List<AutoHideContainer> _containers = new List<AutoHideContainer>();

        public int Count => _containers.Count;
        public AutoHideContainer this[int index] => _containers[index];

        public void Add(AutoHideContainer container)
        {
            if (!_containers.Contains(container))
                _containers.Add(container);
        }

        public void AddRange(AutoHideContainer[] containers)
        {
            foreach (AutoHideContainer container in containers)
                Add(container);
        }

        public IEnumerator<AutoHideContainer> GetEnumerator() => _containers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _containers.GetEnumerator();
    }

    /// <summary>Names of controls that stay outermost when panels dock (the bars).</summary>
    public class TopZIndexControlCollection : List<string>
    {
        /// <summary>
        /// These names are only stored; nothing in this stub reads them, so the named controls are
        /// not kept outermost when panels dock. DevExpress keeps the listed controls above the dock
        /// panels in z-order.
        /// </summary>
        public new void AddRange(IEnumerable<string> names)
        {
            base.AddRange(names);
        }
    }

    /// <summary>Manages the dock panels of a form.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        private ContainerControl _form;

        public DockManager()
        {
            DockingOptions = new DockingOptions();
            RootPanels = new DockPanelCollection(this);
            HiddenPanels = new DockPanelCollection(this);
            Panels = new DockPanelCollection(this);
            AutoHideContainers = new AutoHideContainerCollection();
            TopZIndexControls = new TopZIndexControlCollection();
        }

        public DockManager(IContainer container) : this()
        {
            container?.Add(this);
        }

        public DockingOptions DockingOptions { get; }
        public DockPanelCollection RootPanels { get; }
        public DockPanelCollection HiddenPanels { get; }
        public DockPanelCollection Panels { get; }
        public AutoHideContainerCollection AutoHideContainers { get; }
        public TopZIndexControlCollection TopZIndexControls { get; }
        public BarManager MenuManager { get; set; }
        public object Images { get; set; }

        public ContainerControl Form
        {
            get => _form;
            set => _form = value;
        }

        /// <summary>
        /// This stub never raises this event, even when a panel's close button raises that panel's
        /// own ClosedPanel. DevExpress raises the manager's ClosedPanel whenever any of its panels
        /// is closed.
        /// </summary>
        public event DockPanelEventHandler ClosedPanel;

        /// <summary>Makes a panel docked at a side of the form.</summary>
        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel(this) { Dock = dock, Text = "Panel" };
            Panels.Add(panel);
            RootPanels.Add(panel);
            _form?.Controls.Add(panel);
            return panel;
        }

        /// <summary>The auto-hide container at a side of the form (made when missing).</summary>
        internal AutoHideContainer GetAutoHideContainer(DockingStyle dock)
        {
            DockStyle side = dock == DockingStyle.Top ? DockStyle.Top :
                dock == DockingStyle.Right ? DockStyle.Right :
                dock == DockingStyle.Left ? DockStyle.Left : DockStyle.Bottom;
            AutoHideContainer container = AutoHideContainers.FirstOrDefault(o => o.Dock == side);
            if (container == null && _form != null)
            {
                container = new AutoHideContainer { Dock = side };
                AutoHideContainers.Add(container);
                _form.Controls.Add(container);
            }

            return container;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            foreach (DockPanel panel in HiddenPanels)
            {
                panel.DockManager = this;
                panel.Visibility = DockVisibility.Hidden;
            }

            foreach (DockPanel panel in RootPanels)
                panel.DockManager = this;
            foreach (AutoHideContainer container in AutoHideContainers)
            {
                foreach (DockPanel panel in container.Panels)
                    panel.DockManager = this;
                container.Arrange();
            }
        }
    }
}

namespace DevExpress.XtraBars.Docking.Helpers
{
    /// <summary>When auto-hidden panels are hidden after the mouse leaves them.</summary>
    public enum HidePanelsImmediatelyMode
    {
        Default,
        Always,
        Never
    }
}
