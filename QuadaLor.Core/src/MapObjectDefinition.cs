/*
 * Describes how a kind of map object is drawn: its feature code, point or line type, symbol
 * character, size, width and colour. It also provides one shared marker definition and a factory
 * for objects whose code is unknown.
 */
using System.Drawing;

namespace QuadaLor.Core
{
    public class MapObjectDefinition
    {
        /// <summary>
        /// One static instance serves every MarkerType caller, so changing its public fields
        /// changes the marker style everywhere.
        /// </summary>
        private static readonly MapObjectDefinition _markerType = new MapObjectDefinition(Constants.MapObjectFeatureCodeForMarkers,
            MapObjectTypeEnum.Point) { Symbol = 'M', ObjectColor = Color.OrangeRed, SymbolSize = 0.2 };

        private string _featureCode;

        public bool NewFeature;
        public double SymbolSize = 0.1;
        public MapObjectTypeEnum MapObjectType { get; set; } = MapObjectTypeEnum.Point;
        public Color ObjectColor;
        public char Symbol { get; set; } = 'A';
        public double Width = 1;

        public MapObjectDefinition(string objectCode, MapObjectTypeEnum objectType)
        {
            _featureCode = objectCode;
            MapObjectType = objectType;
        }
        public static MapObjectDefinition CreateUnknownTypeFromExisting(MapObject existing)
        {
            // Exactly one position makes a Point, while zero or several make a Line. OR-ing in 255
            // << 24 sets the alpha byte to 255, so the colour is fully opaque.
            return new MapObjectDefinition("Unknown", existing.Positions.Count == 1 ? MapObjectTypeEnum.Point : MapObjectTypeEnum.Line)
            {
                ObjectColor = Color.FromArgb(Constants.MapObjectUnknownColor | (255 << 24)),
                Symbol = 'U',
                SymbolSize = 1,
                Width = 0.2
            };
        }
        public string FeatureCode
        {
            get => _featureCode;
            // Null or empty values are ignored, so the code keeps its previous value.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _featureCode = value;
                }
            }
        }
        public static MapObjectDefinition MarkerType => _markerType;
    }
}
