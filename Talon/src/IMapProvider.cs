using System;
using QuadaLor.Core;
using DevExpress.Map;

namespace Talon
{
    /// <summary>
    /// Maintain map objects.
    /// </summary>
    public interface IMapProvider
    {
        /// <summary>
        /// Map mode which shuld be used.
        /// </summary>
        CoordinateSystemEnum MapMode { get; }

        /// <summary>
        /// Add new map point for map object.
        /// </summary>
        /// <param name="mapObject">Map object which should add new map point</param>
        /// <param name="longitude">Longitude position whicl should used by map object which has geo coordinate system.</param>
        /// <param name="latitude">Latitude position whicl should used by map object which has geo coordinate system.</param>
        void AddPointForMapObject(MapObjectDefinition mapObject, double longitude, double latitude);

        /// <summary>
        /// Add new map point for map object.
        /// </summary>
        /// <param name="mapObject">Map object which should add new map point</param>
        /// <param name="x">X position whicl should used by map object which has cartesian coordinate system.</param>
        /// <param name="y">Y position whicl should used by map object which has cartesian coordinate system.</param>
        void AddCartesianPointForMapObject(MapObjectDefinition mapObject, double x, double y);

        /// <summary>
        /// Sets center of map to new position.
        /// </summary>
        /// <param name="longitudeOrX">New center of map; changes respectively of changes of MapMode value.</param>
        /// <param name="latitudeOrY">New center of map; changes respectively of changes of MapMode value.</param>
        void CenterMap(double longitudeOrX, double latitudeOrY);

        /// <summary>
        /// Converts GPS position to position in cartesian coordinate system.
        /// </summary>
        /// <param name="gpsPosition">GPS position.</param>
        /// <returns>Position in cartesian coordinate system.</returns>
        Position3D ConvertFromGpsPositionToCartesian(IPosData gpsPosition);

        /// <summary>
        /// Delete last point of map object with specified type.
        /// </summary>
        /// <param name="objectType">Type of map object whic should delete last point.</param>
        void DeleteLastMapObject(MapObjectTypeEnum objectType);

        /// <summary>
        /// Indicates that specific map object was complete.
        /// </summary>
        /// <param name="mapObject">Map oject which was completed.</param>
        /// <param name="lastPoint">Last points for this map object.</param>
        void MapObjectComplete(MapObject mapObject, CoordPoint lastPoint);
    }
}
