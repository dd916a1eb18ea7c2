// Stand-in for DevExpress XtraGrid GridControl (DevExpress WinForms, not served by any package registry).
// A Windows Forms control that holds a data source and its views; the main view puts the control
// that shows it (a DataGridView for a GridView, a drawn card list for a LayoutView) inside the grid.
// Mouse and click events on that control are raised as the grid's own events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    /// <summary>A level of a master-detail grid (only its relation name is kept).</summary>
    public class GridLevelNode
    {
        public GridLevelNode()
        {
            Nodes = new GridLevelNodeCollection();
        }

        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; }
    }

    public class GridLevelNodeCollection : IEnumerable<GridLevelNode>
    {
        private readonly List<GridLevelNode> _nodes = new List<GridLevelNode>();

        public int Count => _nodes.Count;
        public GridLevelNode this[int index] => _nodes[index];

        public void Add(GridLevelNode node) => _nodes.Add(node);

        public void AddRange(GridLevelNode[] nodes) => _nodes.AddRange(nodes);

        public IEnumerator<GridLevelNode> GetEnumerator() => _nodes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _nodes.GetEnumerator();
    }

    public class GridLevelTree : GridLevelNode
    {
    }

    /// <summary>The views of a grid.</summary>
    public class ViewRepositoryCollection : IEnumerable<BaseView>
    {
        private readonly List<BaseView> _views = new List<BaseView>();
        private readonly GridControl _grid;

        internal ViewRepositoryCollection(GridControl grid)
        {
            _grid = grid;
        }

        public int Count => _views.Count;
        public BaseView this[int index] => _views[index];

        public void Add(BaseView view)
        {
            if (_views.Contains(view))
                return;
            _views.Add(view);
            if (view.GridControl == null)
                view.GridControl = _grid;
        }

        public void AddRange(BaseView[] views)
        {
            foreach (BaseView view in views)
                Add(view);
        }

        public void Remove(BaseView view) => _views.Remove(view);

        public IEnumerator<BaseView> GetEnumerator() => _views.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _views.GetEnumerator();
    }

    /// <summary>Shows data through its main view.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        /// <summary>Row handle of the row for entering a new record.</summary>
        public const int NewItemRowHandle = -2147483647;

        /// <summary>Row handle that points at no row.</summary>
        public const int InvalidRowHandle = -2147483648;

        private object _dataSource;
        private string _dataMember = string.Empty;
        private BaseView _mainView;
        private bool _initializing;

        public GridControl()
        {
            ViewCollection = new ViewRepositoryCollection(this);
            LevelTree = new GridLevelTree();
            RepositoryItems = new RepositoryItemCollection();
            LookAndFeel = new UserLookAndFeel(this);
        }

        public ViewRepositoryCollection ViewCollection { get; }
        public GridLevelTree LevelTree { get; }
        public RepositoryItemCollection RepositoryItems { get; }
        public UserLookAndFeel LookAndFeel { get; }
        public IDXMenuManager MenuManager { get; set; }
        public bool UseEmbeddedNavigator { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (ReferenceEquals(_dataSource, value))
                    return;
                _dataSource = value;
                if (!_initializing)
                    OnDataSourceChanged();
            }
        }

        public string DataMember
        {
            get => _dataMember;
            set
            {
                _dataMember = value ?? string.Empty;
                if (!_initializing)
                    OnDataSourceChanged();
            }
        }

        /// <summary>The view the grid shows.</summary>
        public BaseView MainView
        {
            get => _mainView;
            set
            {
                if (_mainView == value)
                    return;
                if (_mainView?.Presenter != null)
                    Controls.Remove(_mainView.Presenter);
                _mainView = value;
                if (_mainView == null)
                    return;
                ViewCollection.Add(_mainView);
                if (_mainView.GridControl != this)
                    _mainView.GridControl = this;
                Control presenter = _mainView.GetOrCreatePresenter();
                presenter.Dock = DockStyle.Fill;
                Controls.Add(presenter);
                if (!_initializing)
                    _mainView.OnDataSourceChanged();
            }
        }

        /// <summary>The view that has the focus (the main view here).</summary>
        public BaseView FocusedView => _mainView;

        public BaseView DefaultView => _mainView;

        public event EventHandler DataSourceChanged;

        protected virtual void OnDataSourceChanged()
        {
            foreach (BaseView view in ViewCollection.ToList())
                if (view.GridControl == this)
                    view.OnDataSourceChanged();
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RefreshDataSource()
        {
            foreach (BaseView view in ViewCollection)
                view.RefreshData();
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            if (_dataSource != null)
                OnDataSourceChanged();
            else
                _mainView?.LayoutChanged();
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
            _mainView?.LayoutChanged();
        }

        // The control showing the view passes its mouse events on, in grid coordinates.
        internal void RaiseMouseDown(MouseEventArgs e) => OnMouseDown(e);
        internal void RaiseMouseUp(MouseEventArgs e) => OnMouseUp(e);
        internal void RaiseMouseMove(MouseEventArgs e) => OnMouseMove(e);
        internal void RaiseMouseWheel(MouseEventArgs e) => OnMouseWheel(e);
        internal void RaiseClick(EventArgs e) => OnClick(e);
        internal void RaiseDoubleClick(EventArgs e) => OnDoubleClick(e);
        internal void RaiseKeyDown(KeyEventArgs e) => OnKeyDown(e);
    }
}
