/*
 * Serializable container of MapObject entries with lookups by feature code, name prefix and Guid,
 * plus a Clone that copies each object together with its positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadaLor.Core
{
    [Serializable]
    public class MapObjectList : ICloneable
    {
        public List<MapObject> TheList = new List<MapObject>();

        public MapObjectList()
        {
        }
        /// <summary>
        /// Copies the references, not the objects; list must not be null.
        /// </summary>
        public MapObjectList(List<MapObject> list)
        {
            TheList.AddRange(list);
        }
        /// <summary>
        /// Deep copy: each object is rebuilt with the same ID and feature code, and each position
        /// is copied through the Position3D copy constructor, so editing the clone leaves the
        /// original untouched. Null entries and a null position list stay null.
        /// </summary>
        public object Clone()
        {
            MapObjectList clone = new MapObjectList();
            if (TheList == null)
            {
                clone.TheList = null;
                return clone;
            }
            foreach (MapObject mapObject in TheList)
            {
                if (mapObject == null)
                {
                    clone.TheList.Add(null);
                    continue;
                }
                MapObject copy = new MapObject(mapObject.TotalStationSetupIndex, mapObject.FeatureCode, mapObject.ObjectName)
                {
                    ID = mapObject.ID,
                    ObjectName = mapObject.ObjectName,
                    Positions = mapObject.Positions?.Select(p => p == null ? null : new Position3D(p)).ToList()
                };
                clone.TheList.Add(copy);
            }
            return clone;
        }

        public List<Guid> GetMapObjectIds()
        {
            return (from o in TheList select o.ID).ToList();
        }

        public List<MapObject> GetObjectsOfType(string featureCode)
        {
            return (from o in TheList where o.FeatureCode == featureCode select o).ToList();
        }

        public List<MapObject> GetObjectsWithNameStartsWith(string objectName)
        {
            return (from o in TheList where o.ObjectName.StartsWith(objectName) select o).ToList();
        }

        public void AddObject(MapObject obj)
        {
            TheList.Add(obj);
        }
        public MapObject this[int index] => TheList[index];
        /// <summary>
        /// SingleOrDefault gives null when no object has the ID and throws
        /// InvalidOperationException when two objects share it.
        /// </summary>
        public MapObject this[Guid id] => (from o in TheList where o.ID == id select o).SingleOrDefault();
        public int Count => TheList.Count;

        /// <summary>
        /// An ID that is not found passes null to List.Remove, which then removes the first null
        /// entry if there is one.
        /// </summary>
        public void Remove(Guid id)
        {
            TheList.Remove(this[id]);
        }
    }
}
