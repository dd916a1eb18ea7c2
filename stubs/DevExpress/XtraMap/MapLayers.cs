// Stand-in for DevExpress XtraMap (DevExpress.XtraMap; not served by any registry; the map renderer is not rebuilt):
// the map's layers, the item storage that feeds a vector layer, and the OpenStreetMap tile provider, which here
// only keeps its settings and fetches no tiles (there is no network).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraMap
{
    public abstract class LayerBase
    {
        private bool _visible = true;
        private int _zIndex;
        private IMapDataAdapter _data;

        public string Name { get; set; }

        /// <summary>
        /// The items the layer shows (a vector layer's data; the project also reads it through LayerBase).
        /// </summary>
        public IMapDataAdapter Data
        {
            get => _data;
            set
            {
                if (_data is MapItemStorage oldStorage && oldStorage.Layer == this)
                {
                    oldStorage.Layer = null;
                }

                _data = value;
                if (_data is MapItemStorage storage)
                {
                    storage.Layer = this;
                }

                Map?.RequestDataLoad(this);
                Map?.RequestRender();
            }
        }

        public bool Visible
        {
            get => _visible;
            set { _visible = value; Map?.RequestRender(); }
        }

        public int ZIndex
        {
            get => _zIndex;
            set { _zIndex = value; Map?.RequestRender(); }
        }

        /// <summary>
        /// Raised on the map's thread after the visible area moved, zoomed or turned.
        /// </summary>
        public event ViewportChangedEventHandler ViewportChanged;

        /// <summary>
        /// Raised on the map's thread once data given to the layer has been taken into the map.
        /// </summary>
        public event DataLoadedEventHandler DataLoaded;

        /// <summary>
        /// The map holding the layer; set by LayerCollection.
        /// </summary>
        internal MapControl Map { get; set; }

        internal bool HasDataToLoad => _data != null;

        internal MapItem[] GetItemsSnapshot()
        {
            return _data is MapItemStorage storage ? storage.Items.Snapshot() : _data?.Items.ToArray() ?? new MapItem[0];
        }

        internal void RaiseViewportChanged(ViewportChangedEventArgs e)
        {
            ViewportChanged?.Invoke(this, e);
        }

        internal void RaiseDataLoaded()
        {
            DataLoaded?.Invoke(this, new DataLoadedEventArgs());
        }
    }

    /// <summary>
    /// Holds no tiles; its provider is kept so that the project can set it.
    /// </summary>
    public class ImageLayer : LayerBase
    {
        public MapDataProviderBase DataProvider { get; set; }
    }

    public class VectorItemsLayer : LayerBase
    {
        public string ToolTipPattern { get; set; }
    }

    public class LayerCollection : Collection<LayerBase>
    {
        private readonly MapControl _map;

        internal LayerCollection(MapControl map)
        {
            _map = map;
        }

        /// <summary>
        /// Layers may be added from worker threads; the map reads a snapshot.
        /// </summary>
        internal LayerBase[] Snapshot()
        {
            lock (Items)
            {
                return Items.ToArray();
            }
        }

        protected override void InsertItem(int index, LayerBase item)
        {
            lock (Items)
            {
                base.InsertItem(index, item);
                item.Map = _map;
            }

            _map.RequestDataLoad(item);
            _map.RequestRender();
        }

        protected override void RemoveItem(int index)
        {
            lock (Items)
            {
                this[index].Map = null;
                base.RemoveItem(index);
            }

            _map.RequestRender();
        }
    }

    /// <summary>
    /// What a vector layer reads its items from.
    /// </summary>
    public interface IMapDataAdapter
    {
        IEnumerable<MapItem> Items { get; }
    }

    /// <summary>
    /// Items added in code. Every change raises DataChanged and asks the map to draw again.
    /// </summary>
    public class MapItemStorage : IMapDataAdapter
    {
        public MapItemStorage()
        {
            Items = new MapItemCollection(this);
        }

        public MapItemCollection Items { get; }

        IEnumerable<MapItem> IMapDataAdapter.Items => Items;

        public event DataAdapterChangedEventHandler DataChanged;

        internal LayerBase Layer { get; set; }

        internal void OnItemChanged()
        {
            Layer?.Map?.RequestRender();
        }

        internal void OnItemsChanged()
        {
            DataChanged?.Invoke(this, new DataAdapterChangedEventArgs());
            OnItemChanged();
        }
    }

    /// <summary>
    /// The items of a storage. Items may be added from worker threads; the map reads a snapshot.
    /// </summary>
    public class MapItemCollection : Collection<MapItem>
    {
        private readonly MapItemStorage _storage;

        internal MapItemCollection(MapItemStorage storage)
        {
            _storage = storage;
        }

        public void AddRange(IEnumerable<MapItem> items)
        {
            lock (Items)
            {
                foreach (var item in items.ToList())
                {
                    Items.Add(item);
                    item.Storage = _storage;
                }
            }

            _storage.OnItemsChanged();
        }

        internal MapItem[] Snapshot()
        {
            lock (Items)
            {
                return Items.ToArray();
            }
        }

        protected override void InsertItem(int index, MapItem item)
        {
            lock (Items)
            {
                base.InsertItem(index, item);
                item.Storage = _storage;
            }

            _storage.OnItemsChanged();
        }

        protected override void SetItem(int index, MapItem item)
        {
            lock (Items)
            {
                this[index].Storage = null;
                base.SetItem(index, item);
                item.Storage = _storage;
            }

            _storage.OnItemsChanged();
        }

        protected override void RemoveItem(int index)
        {
            lock (Items)
            {
                this[index].Storage = null;
                base.RemoveItem(index);
            }

            _storage.OnItemsChanged();
        }

        protected override void ClearItems()
        {
            lock (Items)
            {
                foreach (var item in Items)
                {
                    item.Storage = null;
                }

                base.ClearItems();
            }

            _storage.OnItemsChanged();
        }
    }

    public abstract class MapDataProviderBase
    {
    }

    public class CacheOptions
    {
        public string DiskFolder { get; set; }

        public TimeSpan DiskExpireTime { get; set; }

        /// <summary>
        /// Megabytes.
        /// </summary>
        public int DiskLimit { get; set; }

        /// <summary>
        /// Megabytes.
        /// </summary>
        public int MemoryLimit { get; set; }
    }

    /// <summary>
    /// Keeps the tile settings; downloads nothing, so the layer under it stays blank.
    /// </summary>
    public class OpenStreetMapDataProvider : MapDataProviderBase
    {
        public CacheOptions CacheOptions { get; } = new CacheOptions();

        public OpenStreetMapKind Kind { get; set; } = OpenStreetMapKind.Standard;
    }
}
