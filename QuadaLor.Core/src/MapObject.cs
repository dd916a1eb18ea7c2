using System;
using System.Collections.Generic;

namespace QuadaLor.Core
{
    /// <summary>
    /// Named marker or feature with its positions; serializable so lists can be persisted.
    /// </summary>
    [Serializable]
    public class MapObject
    {
        // To separate samples for one marker (= Map object) from another
        public readonly string FeatureCode;
        public Guid ID = Guid.NewGuid();
        public string ObjectName;
        public List<Position3D> Positions = new List<Position3D>();
        // To see if this map object is added to a generated total station setup
        public int TotalStationSetupIndex;
        public MapObject(string featureCode, string objectName)
        {
            FeatureCode = featureCode;
            // Without a name, the feature code doubles as the display name.
            ObjectName = objectName ?? featureCode;
        }
        public MapObject(int totalStationSetupIndex, string featureCode, string objectName)
        {
            FeatureCode = featureCode;
            TotalStationSetupIndex = totalStationSetupIndex;
            ObjectName = objectName ?? featureCode;
        }
    }
}
