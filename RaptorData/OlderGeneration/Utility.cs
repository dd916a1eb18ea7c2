using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.XtraMap;

using QuadaLor.Core;


namespace RaptorData
{
    public static class Utility
    {
        /// <summary>
        /// Multiplying degrees by this gives radians, e.g. 180 * deg2rad = π.
        /// </summary>
        const double deg2rad = Math.PI / 180.0;

        /// <summary>
        /// Meters times this gives feet, e.g. 10 m -&gt; 32.808399 ft. Dividing by it converts feet
        /// back to meters.
        /// </summary>
        const double MeterToFeetFactor = 3.2808399;

        /// <summary>
        /// Meters times this gives inches, e.g. 1 m -&gt; 39.3701 in.
        /// </summary>
        const double MeterToInchFactor = 39.3701;

        /// <summary>
        /// Calculates distance from a GeoLocation to another GeoLocation
        /// </summary>
        /// <param name="latitude1"></param>
        /// <param name="longitude1"></param>
        /// <param name="altitude1"></param>
        /// <param name="latitude2"></param>
        /// <param name="longitude2"></param>
        /// <param name="altitude2"></param>
        /// <returns>Distance in Meters (double)</returns>
        public static double CalculateGeoLocationDistance(double latitude1, double longitude1, double altitude1, double latitude2, double longitude2, double altitude2)
        {
            GeoCoordinate pin1 = new GeoCoordinate(latitude1, longitude1, altitude1);
            GeoCoordinate pin2 = new GeoCoordinate(latitude2, longitude2, altitude2);

            // GeoCoordinate.GetDistanceTo measures over the ellipsoid surface from latitude and
            // longitude only, so the altitudes do not change the result. The GeoCoordinate
            // constructor throws if a latitude is outside -90..90 or a longitude is outside
            // -180..180.
            return pin1.GetDistanceTo(pin2);
        }

        /// <summary>
        /// Calculates distance between two cartesian coordinates in 3D (e.g. Pythagoran distance)
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <param name="z2"></param>
        /// <returns>double representing the distance</returns>
        public static double CalculateCartesianDistance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            double dist = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) + (z2 - z1) * (z2 - z1));
            return dist;
        }

        public static double CalculateDistance(Position3D pos1, Position3D pos2)
        {
            return Math.Sqrt(Math.Pow(pos2.X - pos1.X, 2) + Math.Pow(pos2.Y - pos1.Y, 2) + Math.Pow(pos2.Z - pos1.Z, 2));
        }

        /// <summary>
        /// Builds a thinned, trace-numbered position list from raw coordinates. Traces that carry
        /// several coordinates, plus the first and last valid trace, become fix points placed at
        /// their per-axis median. Between fix points, a position is kept only when it is at least
        /// minimumDistanceBetweenSavedPositions from the last kept one. Returns null and sets error
        /// when there are fewer than two coordinates or no coordinate has a trace number above
        /// zero.
        /// </summary>
        public static CoordinateTraceInfoListAndProperties CalculatePositionAndTraceDataList(
            PositioningSystemEnum positioningSystem,
            List<CoordinateTraceInfo> coordinateList,
            uint maxTraceNumber,
            double minimumDistanceBetweenSavedPositions,
            out string error,
            bool calculateDistanceBetweenEachPositionInResult = false)
        {
            error = null;
            // A maxTraceNumber of zero means no upper limit is applied.
            if (maxTraceNumber > 0)
            {
                coordinateList = coordinateList?.Where(o => o.TraceNumber <= maxTraceNumber).ToList();
            }
            // Locate the first initialized coordinate (the beginning)
            CoordinateTraceInfo firstValidCoordinate = coordinateList?.Where(o => o.TraceNumber > 0).FirstOrDefault();

            // The count checked here is taken after the maxTraceNumber filter, so the filter alone
            // can make a list too short.
            if (coordinateList is null || coordinateList.Count <= 1 || firstValidCoordinate is null)
            {
                error = $"There are too few valid traces and coordinates to create a position file. Traces and coordinates in source file: {coordinateList?.Count ?? 0}. Minimum amount is 2!";
                return null;
            }

            List<CoordinateTraceInfo> fixPoints = new List<CoordinateTraceInfo>();
            CoordinateTraceInfo fixPoint = null;

            // Find the traces with more than one coordinate
            List<uint> fixPointsList = coordinateList.Where(x => x.TraceNumber > 0).GroupBy(x => x.TraceNumber).Where(g => g.Count() > 1).Select(y => y.Key).ToList();

            // Add the first coordinate of the coordinate list if the trace does not already exist
            if (!fixPointsList.Contains(firstValidCoordinate.TraceNumber))
            {
                // Inserted at the front so the first fix point is the start of the scan even when
                // it has only one coordinate.
                fixPointsList.Insert(0, firstValidCoordinate.TraceNumber);
            }

            // Add the last coordinate of the coordinate list if the trace does not already exist
            if (!fixPointsList.Contains(coordinateList[coordinateList.Count - 1].TraceNumber))
            {
                fixPointsList.Add(coordinateList[coordinateList.Count - 1].TraceNumber);
            }

            int i = 0;

            while (i < fixPointsList.Count)
            {
                var tracesInList = coordinateList.Where(o => o.TraceNumber == fixPointsList[i]);
                int amountOfCoordinatesForSpecificTrace = tracesInList.Count();

                // The GPS fix of the first coordinate for the trace is kept. Only the coordinates
                // are combined.
                CoordinateTraceInfo fixPointCandidate = tracesInList.First();
                fixPoint = new CoordinateTraceInfo(fixPointsList[i])
                {
                    GpsFix = fixPointCandidate.GpsFix,

                };

                // This is the median of each axis, taken separately. With 4 samples, elements 2
                // and 1 of the sorted order are averaged. With 3 samples, element 1 is used twice,
                // so the median is that element itself. The axes are sorted independently, so the
                // result need not match any single input point.
                var latitudeItemsList = tracesInList.OrderBy(p => p.LatitudeOrY);
                fixPoint.LatitudeOrY =
                    latitudeItemsList
                    .ElementAt(amountOfCoordinatesForSpecificTrace / 2).LatitudeOrY +
                    latitudeItemsList
                    .ElementAt((amountOfCoordinatesForSpecificTrace - 1) / 2).LatitudeOrY;
                fixPoint.LatitudeOrY = fixPoint.LatitudeOrY / 2;

                var longitudeItemsList = tracesInList.OrderBy(p => p.LongitudeOrX);
                fixPoint.LongitudeOrX =
                    longitudeItemsList
                    .ElementAt(amountOfCoordinatesForSpecificTrace / 2).LongitudeOrX +
                    longitudeItemsList
                    .ElementAt((amountOfCoordinatesForSpecificTrace - 1) / 2).LongitudeOrX;
                fixPoint.LongitudeOrX = fixPoint.LongitudeOrX / 2;

                var altitudeItemsList = tracesInList.OrderBy(p => p.AltitudeOrZ);
                fixPoint.AltitudeOrZ =
                    altitudeItemsList
                    .ElementAt(amountOfCoordinatesForSpecificTrace / 2).AltitudeOrZ +
                    altitudeItemsList
                    .ElementAt((amountOfCoordinatesForSpecificTrace - 1) / 2).AltitudeOrZ;
                fixPoint.AltitudeOrZ = fixPoint.AltitudeOrZ / 2;

                fixPoints.Add(fixPoint);
                i++;
            }

            List<CoordinateTraceInfo> referenceCoordinateTraceInfoList = new List<CoordinateTraceInfo>();
            int j = 0;
            // The walk below assumes the coordinate list is ordered by trace number, like the fix
            // points.
            uint currentTraceNumber = fixPoints[0].TraceNumber;
            int coordinateListStartIndex = 0;

            // Skips the leading coordinates whose trace number is 0, since those have no trace
            // yet.
            for (coordinateListStartIndex = 0; coordinateListStartIndex < coordinateList.Count && coordinateList[coordinateListStartIndex].TraceNumber == 0; coordinateListStartIndex++) ;

            double distance = 0.0;
            CoordinateTraceInfo startInterval = null;

            for (i = coordinateListStartIndex; i < coordinateList.Count; i++)
            {
                fixPoint = coordinateList[i];
                if (fixPoint.TraceNumber == currentTraceNumber)
                {
                    // Every run of coordinates for a fix-point trace collapses into one median fix
                    // point in the reference list.
                    referenceCoordinateTraceInfoList.Add(fixPoints[j]);
                    // Go to the next time series new position
                    while (i < coordinateList.Count && coordinateList[i].TraceNumber == currentTraceNumber)
                    {
                        i++;
                    }
                    // The loop's own i++ would skip the first coordinate after the run, so i steps
                    // back by one.
                    i--;

                    startInterval = fixPoints[j];
                    if (fixPoints.Count > (j + 1))
                        currentTraceNumber = fixPoints[++j].TraceNumber;
                }
                else
                {
                    referenceCoordinateTraceInfoList.Add(fixPoint);
                }
            }

            List<DistanceInfo> distanceTraceInfoList = new List<DistanceInfo>();
            startInterval = fixPoints[0];
            // Index 0 of the reference list is the first fix point. It is the start of the first
            // interval, not a step within it.
            int referenceCoordinateTraceInfoListIndex = 1; //Start at 1 because we already have the first postition

            // Loop through the fixpoints, not the reference list from the start
            for (i = 1; i < fixPoints.Count; i++)
            {
                distance = 0.0;
                // This sums the path length from one fix point up to and including the next fix
                // point, step by step through the reference list.
                for (; referenceCoordinateTraceInfoListIndex < referenceCoordinateTraceInfoList.Count && referenceCoordinateTraceInfoList[referenceCoordinateTraceInfoListIndex].TraceNumber <= fixPoints[i].TraceNumber; referenceCoordinateTraceInfoListIndex++) //Go from start to current slot/intervall
                {
                    CoordinateTraceInfo cur = referenceCoordinateTraceInfoList[referenceCoordinateTraceInfoListIndex];
                    switch (positioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            distance += Math.Sqrt((cur.LongitudeOrX - startInterval.LongitudeOrX) * (cur.LongitudeOrX - startInterval.LongitudeOrX) + (cur.LatitudeOrY - startInterval.LatitudeOrY) * (cur.LatitudeOrY - startInterval.LatitudeOrY) + (cur.AltitudeOrZ - startInterval.AltitudeOrZ) * (cur.AltitudeOrZ - startInterval.AltitudeOrZ));
                            break;
                        case PositioningSystemEnum.GPS:
                            distance += Utility.CalculateGeoLocationDistance(startInterval.LatitudeOrY, startInterval.LongitudeOrX, startInterval.AltitudeOrZ, cur.LatitudeOrY, cur.LongitudeOrX, cur.AltitudeOrZ);
                            break;
                    }
                    startInterval = cur;
                }
                // DistancePerTrace is the meter length of one trace in this interval. For example,
                // 2.5 m over fix traces 100 and 150 gives 0.05 m per trace. Equal trace numbers on
                // consecutive fix points give a zero divisor.
                distanceTraceInfoList.Add(new DistanceInfo { Distance = distance, Traces = fixPoints[i].TraceNumber - fixPoints[i - 1].TraceNumber, DistancePerTrace = distance / (fixPoints[i].TraceNumber - fixPoints[i - 1].TraceNumber) });
                startInterval = fixPoints[i];
                // Steps back onto the fix point that closed this interval, so the next interval
                // starts its walk from it.
                referenceCoordinateTraceInfoListIndex--;
            }

            CoordinateTraceInfoListAndProperties coordinateTraceInfoListAndProperties = new CoordinateTraceInfoListAndProperties(calculateDistanceBetweenEachPositionInResult);

            // The first output position is always the first fix point.
            startInterval = referenceCoordinateTraceInfoList[0];
            coordinateTraceInfoListAndProperties.CoordinateTraceList.Add(startInterval);

            double totalDistance = 0;
            double intervalDistance = 0;

            referenceCoordinateTraceInfoListIndex = 1; //start at 1 because we already have the first postition
            for (i = 1; i < fixPoints.Count; i++)    //loop through the fixpoints, not the reference list from the start
            {
                distance = intervalDistance = 0;
                for (; referenceCoordinateTraceInfoListIndex < referenceCoordinateTraceInfoList.Count && referenceCoordinateTraceInfoList[referenceCoordinateTraceInfoListIndex].TraceNumber <= fixPoints[i].TraceNumber; referenceCoordinateTraceInfoListIndex++) //Go from start to current slot/intervall
                {
                    CoordinateTraceInfo cur = referenceCoordinateTraceInfoList[referenceCoordinateTraceInfoListIndex];

                    switch (positioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            distance += Math.Sqrt((cur.LongitudeOrX - startInterval.LongitudeOrX) * (cur.LongitudeOrX - startInterval.LongitudeOrX) + (cur.LatitudeOrY - startInterval.LatitudeOrY) * (cur.LatitudeOrY - startInterval.LatitudeOrY) + (cur.AltitudeOrZ - startInterval.AltitudeOrZ) * (cur.AltitudeOrZ - startInterval.AltitudeOrZ));
                            break;
                        case PositioningSystemEnum.GPS:
                            double distance2 = Utility.CalculateGeoLocationDistance(startInterval.LatitudeOrY, startInterval.LongitudeOrX, startInterval.AltitudeOrZ, cur.LatitudeOrY, cur.LongitudeOrX, cur.AltitudeOrZ);
                            distance += distance2;
                            break;
                    }
                    // A position is kept once the path since the last kept position reaches the
                    // minimum. Shorter steps accumulate in distance instead of being dropped.
                    if (distance >= minimumDistanceBetweenSavedPositions)
                    {
                        intervalDistance += distance;
                        totalDistance += distance;

                        uint newTraceNumber;
                        switch (positioningSystem)
                        {
                            case PositioningSystemEnum.TotalStation:

                                // For a total station, the trace number is recomputed from the
                                // distance travelled in the interval and rounded to the nearest
                                // trace. For example, with 0.05 m per trace, 0.12 m gives 2 whole
                                // traces. The remainder 0.02 is not above 0.025, so the position
                                // lands 2 traces after the previous fix point.
                                newTraceNumber = (uint)(intervalDistance / distanceTraceInfoList[i - 1].DistancePerTrace);
                                if ((Math.Round(intervalDistance, 4) % distanceTraceInfoList[i - 1].DistancePerTrace) > (distanceTraceInfoList[i - 1].DistancePerTrace / 2))
                                {
                                    newTraceNumber++;
                                }
                                newTraceNumber += fixPoints[i - 1].TraceNumber;
                                break;
                            default:
                                // For GPS, the coordinate keeps the trace number it was recorded
                                // with.
                                newTraceNumber = cur.TraceNumber;
                                break;
                                // default let each coordinate have its own trace number
                        }

                        CoordinateTraceInfo addPointFromTrace = new CoordinateTraceInfo(newTraceNumber)
                        {
                            GpsFix = cur.GpsFix,
                            LongitudeOrX = cur.LongitudeOrX,
                            LatitudeOrY = cur.LatitudeOrY,
                            AltitudeOrZ = cur.AltitudeOrZ,
                            DateAndTime = cur.DateAndTime
                        };

                        coordinateTraceInfoListAndProperties.CoordinateTraceList.Add(addPointFromTrace);

                        if (calculateDistanceBetweenEachPositionInResult)
                        {
                            coordinateTraceInfoListAndProperties.DistanceBetweenPositions.Add(distance);
                        }

                        // Resets the running distance so the next kept position measures from this
                        // one.
                        distance = 0;
                    }
                    startInterval = cur;
                }

                // Steps back onto the fix point that ended the interval, so the next interval
                // starts from it.
                referenceCoordinateTraceInfoListIndex--;

                //add the end position in this slot
                if (distance > 0)
                {
                    // Any leftover distance below the minimum still gets the interval's closing
                    // fix point added, so every fix point after the first ends up in the output
                    // unless the last step already saved it.
                    coordinateTraceInfoListAndProperties.CoordinateTraceList.Add(referenceCoordinateTraceInfoList[referenceCoordinateTraceInfoListIndex]);
                    if (calculateDistanceBetweenEachPositionInResult)
                    {
                        coordinateTraceInfoListAndProperties.DistanceBetweenPositions.Add(distance);
                    }
                    totalDistance += distance;
                }
            }

            // The average is the total path length divided by the trace span between the first and
            // last output position. For example, 12 m over traces 1 to 241 gives 0.05 m per trace.
            // A span of zero traces divides by zero.
            coordinateTraceInfoListAndProperties.AverageDistanceBetweenEachTrace = totalDistance / (coordinateTraceInfoListAndProperties.CoordinateTraceList[coordinateTraceInfoListAndProperties.CoordinateTraceList.Count - 1].TraceNumber - coordinateTraceInfoListAndProperties.CoordinateTraceList[0].TraceNumber);

            return string.IsNullOrEmpty(error) ? coordinateTraceInfoListAndProperties : null;
        }

        /// <summary>
        /// Convert lat/long in degrees to a local traverse mercator cartesian coordinate
        /// specified by the reference center coordinate
        /// </summary>
        /// <param name="centerlatitude">Center latitude to be computed as the reference point </param>
        /// <param name="latitudediff">Target latitude to be transformed</param>
        /// <param name="longitudediff">Target longitude to be transformed </param>
        /// <param name="northing"> the output value on Northing (x) in meters</param>
        /// <param name="easting">the output value on Easting (y) in meters</param>
        public static void ConvertCoordinateFromLatAndLong(double centerLatitude, double latitudeDiff, double longitudeDiff, out double northing, out double easting)
        {
            // Convert from lat and long to local cartesian coordinate
            // All output cartesian coordinate are in meter unit
            double SemimajorAxis = Ellipsoid.WGS84.SemimajorAxis; // equatorial radius
            // This is the square of the first eccentricity of WGS84.
            double E2s = Ellipsoid.WGS84.SquareOfEccentricity;

            double sinus = Math.Sin(centerLatitude * deg2rad);
            // With the Math.Sqrt calls below, this gives the meridian radius a(1-e²)/(1-e²
            // sin²φ)^1.5 and the prime vertical radius a/√(1-e² sin²φ) at the center latitude.
            double decentric = 1 - E2s * sinus * sinus;

            // Degrees of latitude difference become meters of northing along the meridian.
            northing = latitudeDiff * deg2rad * (SemimajorAxis * (1 - E2s) / Math.Sqrt(decentric * decentric * decentric));
            // Degrees of longitude difference become meters of easting along the parallel, which
            // shrinks by the cosine of the center latitude. This is a small-offset approximation
            // around the center.
            easting = longitudeDiff * deg2rad * (SemimajorAxis / Math.Sqrt(decentric)) * Math.Cos(centerLatitude * deg2rad);
        }

        static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        private static void GeodeticToEcef(double lat, double lon, double h, out double x, out double y, out double z)
        {
            double SemimajorAxis = Ellipsoid.WGS84.SemimajorAxis; // equatorial radius
            double SemiminorAxis = Ellipsoid.WGS84.SemiminorAxis; // polar radius
            double E2 = Ellipsoid.WGS84.SquareOfEccentricity;

            // convert to radian
            double latRad = DegreeToRadian(lat);
            double lonRad = DegreeToRadian(lon);

            double sinus = Math.Sin(latRad);
            // This is the prime vertical radius of curvature at the given latitude.
            double cnt = SemimajorAxis / Math.Sqrt(1 - E2 * sinus * sinus);

            double cosLat = Math.Cos(latRad);
            double sinLat = Math.Sin(latRad);

            double cosLon = Math.Cos(lonRad);
            double sinLon = Math.Sin(lonRad);

            x = (h + cnt) * cosLat * cosLon;
            y = (h + cnt) * cosLat * sinLon;
            // The z term uses (1 - e²) because the ellipsoid is flattened toward the poles.
            z = (h + (1 - E2) * cnt) * sinLat;
        }

        private static void EcefToEnu(double x, double y, double z, double lat0, double lon0, double h0, out double xEast, out double yNorth)
        {
            double SemimajorAxis = Ellipsoid.WGS84.SemimajorAxis; // equatorial radius
            double SemiminorAxis = Ellipsoid.WGS84.SemiminorAxis; // polar radius
            double E2 = Ellipsoid.WGS84.SquareOfEccentricity;

            double latRad = DegreeToRadian(lat0);
            double lonRad = DegreeToRadian(lon0);

            double sinus = Math.Sin(latRad);
            double cnt = SemimajorAxis / Math.Sqrt(1 - E2 * sinus * sinus);
            double sinLat = Math.Sin(latRad);
            double cosLat = Math.Cos(latRad);
            double cosLon = Math.Cos(lonRad);
            double sinLon = Math.Sin(lonRad);
            // Recomputes the ECEF position of the reference point so that the offset below is
            // measured from it.
            double x0 = (h0 + cnt) * cosLat * cosLon;
            double y0 = (h0 + cnt) * cosLat * sinLon;
            double z0 = (h0 + (1 - E2) * cnt) * sinLat;

            double xd, yd, zd;
            xd = x - x0;
            yd = y - y0;
            zd = z - z0;

            // These are the east and north rows of the ECEF-to-ENU rotation at the reference
            // point. The up component is not returned.
            xEast = -sinLon * xd + cosLon * yd;
            yNorth = -cosLon * sinLat * xd - sinLat * sinLon * yd + cosLat * zd;
        }

        // Convert Lat/Long to xEast, yNorth in local coordinate system
        public static void ConvertLLToLoc(double lat, double lon, double h, double lat0, double lon0, double h0, out double xEast, out double yNorth)
        {
            double x, y, z;
            // Conversion of (lat, lon, h) to (x, y, z)
            GeodeticToEcef(lat, lon, h, out x, out y, out z);

            // Conversion of (x, y, z) to (East, North, 0)
            EcefToEnu(x, y, z, lat0, lon0, h0, out xEast, out yNorth);

        }

        public static void ConvertLLToLoc(double Lat, double Long, double LongOrigin, out double x, out double y)
        {
            double m_E2 = 0.0033528106647474805;
            double RadiusOfCurvatureInVertical = 6378137.0;

            double dblPhi, dblLambda, dblH;
            dblPhi = Lat * Math.PI / 180;
            dblLambda = Long * Math.PI / 180;
            // Height is fixed at zero, so the result is for a point on the ellipsoid surface.
            dblH = 0;

            double s1, s2;
            s2 = 2 * m_E2 - m_E2 * m_E2;
            s1 = RadiusOfCurvatureInVertical / Math.Sqrt(1 - s2 * Math.Sin(dblPhi) * Math.Sin(dblPhi));
            x = (s1 + dblH) * Math.Cos(dblPhi) * Math.Cos(dblLambda);
            y = (s1 - dblH) * Math.Cos(dblPhi) * Math.Sin(dblLambda);
        }

        public static UTMInfo ConvertLLToUTM(double latitude, double longitude)
        {
            double northing = 0;
            double easting = 0;
            string zone = "";
            // Always uses WGS84. The zone string is the zone number followed by the latitude band
            // letter, for example "32V".
            LLtoUTM(Ellipsoid.WGS84, latitude, longitude, out northing, out easting, out zone);
            return new UTMInfo(northing, easting, zone);
        }

        private static void LLtoLoc(Ellipsoid ReferenceEllipsoid, double Lat, double Long,
            out double UTMNorthing, out double UTMEasting, out string UTMZone, double LongOrigin)
        {
            //converts lat/long to UTM coords.  Equations from USGS Bulletin 1532 

            double LongTemp = (Long + 180) - (int) ((Long + 180) / 360) * 360 - 180; // -180.00 .. 179.9;

            double a = ReferenceEllipsoid.SemimajorAxis;
            double eccSquared = ReferenceEllipsoid.SquareOfEccentricity;
            double k0 = 0.9996;

            double LatRad = Lat * deg2rad;
            double LongRad = LongTemp * deg2rad;
            double LongOriginRad;

            // The zone is the 6-degree band counted from -180. For example, longitude 10 gives
            // (190 / 6) + 1 = 32, with its origin at 9.
            int ZoneNumber = (int) ((LongTemp + 180) / 6) + 1;
            LongOrigin = (ZoneNumber - 1) * 6 - 180 + 3; //+3 puts origin in middle of zone

            LongOriginRad = LongOrigin * deg2rad;

            //compute the UTM Zone from the latitude and longitude
            UTMZone = String.Format("{0}{1}", ZoneNumber, UTMLetterDesignator(Lat));

            double eccPrimeSquared = (eccSquared) / (1 - eccSquared);
            double N = a / Math.Sqrt(1 - eccSquared * Math.Sin(LatRad) * Math.Sin(LatRad));
            double T = Math.Tan(LatRad) * Math.Tan(LatRad);
            double C = eccPrimeSquared * Math.Cos(LatRad) * Math.Cos(LatRad);
            double A = Math.Cos(LatRad) * (LongRad - LongOriginRad);

            double M = a * ((1 - eccSquared / 4 - 3 * eccSquared * eccSquared / 64 - 5 * eccSquared * eccSquared * eccSquared / 256) * LatRad
                            - (3 * eccSquared / 8 + 3 * eccSquared * eccSquared / 32 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(2 * LatRad)
                            + (15 * eccSquared * eccSquared / 256 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(4 * LatRad)
                            - (35 * eccSquared * eccSquared * eccSquared / 3072) * Math.Sin(6 * LatRad));

            UTMEasting = (double) (k0 * N * (A + (1 - T + C) * A * A * A / 6 + (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0);

            UTMNorthing = (double) (k0 * (M + N * Math.Tan(LatRad) * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24
                                                                      + (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared) * A * A * A * A * A * A / 720)));
            if (Lat < 0)
                UTMNorthing += 10000000.0; //10000000 meter offset for southern hemisphere
        }

        private static void LLtoUTM(Ellipsoid ReferenceEllipsoid, double Lat, double Long,
            out double UTMNorthing, out double UTMEasting, out string UTMZone)
        {
            //converts lat/long to UTM coords.  Equations from USGS Bulletin 1532 
            //East Longitudes are positive, West longitudes are negative. 
            //North latitudes are positive, South latitudes are negative
            //Lat and Long are in decimal degrees

            double LongTemp = (Long + 180) - (int) ((Long + 180) / 360) * 360 - 180; // -180.00 .. 179.9;

            double a = ReferenceEllipsoid.SemimajorAxis;
            double eccSquared = ReferenceEllipsoid.SquareOfEccentricity;
            double k0 = 0.9996;

            double LatRad = Lat * deg2rad;
            double LongRad = LongTemp * deg2rad;
            double LongOriginRad;

            int ZoneNumber = (int) ((LongTemp + 180) / 6) + 1;

            // This is the widened zone 32 over southwestern Norway, which overrides the plain
            // 6-degree rule.
            if (Lat >= 56.0 && Lat < 64.0 && LongTemp >= 3.0 && LongTemp < 12.0)
            {
                ZoneNumber = 32;
            }

            // Special zones for Svalbard
            if (Lat >= 72.0 && Lat < 84.0)
            {
                // Between 72N and 84N, zones 32, 34 and 36 are not used, and the odd zones are
                // widened to cover them.
                if (LongTemp >= 0.0 && LongTemp < 9.0) ZoneNumber = 31;
                else if (LongTemp >= 9.0 && LongTemp < 21.0) ZoneNumber = 33;
                else if (LongTemp >= 21.0 && LongTemp < 33.0) ZoneNumber = 35;
                else if (LongTemp >= 33.0 && LongTemp < 42.0) ZoneNumber = 37;
            }
            // Each zone's central meridian is 3 degrees east of the zone's western edge.
            LongOriginRad = ((ZoneNumber - 1) * 6 - 180 + 3) * deg2rad; //+3 puts origin in middle of zone

            //compute the UTM Zone from the latitude and longitude
            UTMZone = String.Format("{0}{1}", ZoneNumber, UTMLetterDesignator(Lat));

            double eccPrimeSquared = (eccSquared) / (1 - eccSquared);
            double N = a / Math.Sqrt(1 - eccSquared * Math.Sin(LatRad) * Math.Sin(LatRad));
            double T = Math.Tan(LatRad) * Math.Tan(LatRad);
            double C = eccPrimeSquared * Math.Cos(LatRad) * Math.Cos(LatRad);
            double A = Math.Cos(LatRad) * (LongRad - LongOriginRad);

            // M is the meridian arc length from the equator to the latitude, written as a series
            // in the eccentricity.
            double M = a * ((1 - eccSquared / 4 - 3 * eccSquared * eccSquared / 64 - 5 * eccSquared * eccSquared * eccSquared / 256) * LatRad
                            - (3 * eccSquared / 8 + 3 * eccSquared * eccSquared / 32 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(2 * LatRad)
                            + (15 * eccSquared * eccSquared / 256 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(4 * LatRad)
                            - (35 * eccSquared * eccSquared * eccSquared / 3072) * Math.Sin(6 * LatRad));

            // Adds the 500000 m false easting so eastings inside a zone stay positive.
            UTMEasting = (double) (k0 * N * (A + (1 - T + C) * A * A * A / 6 + (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0);

            UTMNorthing = (double) (k0 * (M + N * Math.Tan(LatRad) * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24
                                                                      + (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared) * A * A * A * A * A * A / 720)));
            // A false northing of 10000000 m keeps southern hemisphere northings positive.
            if (Lat < 0)
                UTMNorthing += 10000000.0; //10000000 meter offset for southern hemisphere
        }

        private static char UTMLetterDesignator(double Lat)
        {
            //This routine determines the correct UTM letter designator for the given latitude
            //returns 'Z' if latitude is outside the UTM limits of 84N to 80S
            char LetterDesignator;

            // Each letter covers 8 degrees, except X, which covers 72 to 84. Any latitude outside
            // 80S..84N gets 'Z'.
            if ((84 >= Lat) && (Lat >= 72)) LetterDesignator = 'X';
            else if ((72 > Lat) && (Lat >= 64)) LetterDesignator = 'W';
            else if ((64 > Lat) && (Lat >= 56)) LetterDesignator = 'V';
            else if ((56 > Lat) && (Lat >= 48)) LetterDesignator = 'U';
            else if ((48 > Lat) && (Lat >= 40)) LetterDesignator = 'T';
            else if ((40 > Lat) && (Lat >= 32)) LetterDesignator = 'S';
            else if ((32 > Lat) && (Lat >= 24)) LetterDesignator = 'R';
            else if ((24 > Lat) && (Lat >= 16)) LetterDesignator = 'Q';
            else if ((16 > Lat) && (Lat >= 8)) LetterDesignator = 'P';
            else if ((8 > Lat) && (Lat >= 0)) LetterDesignator = 'N';
            else if ((0 > Lat) && (Lat >= -8)) LetterDesignator = 'M';
            else if ((-8 > Lat) && (Lat >= -16)) LetterDesignator = 'L';
            else if ((-16 > Lat) && (Lat >= -24)) LetterDesignator = 'K';
            else if ((-24 > Lat) && (Lat >= -32)) LetterDesignator = 'J';
            else if ((-32 > Lat) && (Lat >= -40)) LetterDesignator = 'H';
            else if ((-40 > Lat) && (Lat >= -48)) LetterDesignator = 'G';
            else if ((-48 > Lat) && (Lat >= -56)) LetterDesignator = 'F';
            else if ((-56 > Lat) && (Lat >= -64)) LetterDesignator = 'E';
            else if ((-64 > Lat) && (Lat >= -72)) LetterDesignator = 'D';
            else if ((-72 > Lat) && (Lat >= -80)) LetterDesignator = 'C';
            else LetterDesignator = 'Z'; //This is here as an error flag to show that the Latitude is outside the UTM limits
            return LetterDesignator;
        }

        public static Position3D ConvertTotalStationPositionToNormalizedPosition(Position3D pos)
        {
            // Returns a new Position3D with the same X, Y and Z, so the caller's instance is not
            // changed.
            Position3D dancePositionToNormalize = new Position3D() { X = pos.X, Y = pos.Y, Z = pos.Z };
            return dancePositionToNormalize;
        }

        public static double ConvertToMeterOrFeetFromMeter(UnitSystemEnum unitSystem, double distanceInMeters)
        {
            double distanceInUnitSystem;
            distanceInUnitSystem = unitSystem == UnitSystemEnum.Metric ? distanceInMeters : distanceInMeters * MeterToFeetFactor;
            return distanceInUnitSystem;
        }

        public static double ConvertToMeterOrFeetFromMeters(UnitSystemEnum unitSystem, double meterToConvertFrom)
        {
            return unitSystem == UnitSystemEnum.Metric ? meterToConvertFrom : MeterToFeetFactor * meterToConvertFrom;
        }

        public static double ConvertToMeterOrInchFromMeters(UnitSystemEnum unitSystem, double meterToConvertFrom)
        {
            return unitSystem == UnitSystemEnum.Metric ? meterToConvertFrom : MeterToInchFactor * meterToConvertFrom;
        }

        public static double ConvertToMeterFromMeterOrFeet(UnitSystemEnum unitSystem, double distanceInUnitSystem)
        {
            double distanceInMeters;
            distanceInMeters = unitSystem == UnitSystemEnum.Metric ? distanceInUnitSystem : distanceInUnitSystem / MeterToFeetFactor;
            return distanceInMeters;
        }

        public static double ConvertToMeterFromMeterOrInch(UnitSystemEnum unitSystem, double distanceInUnitSystem)
        {
            double distanceInMeters;
            distanceInMeters = unitSystem == UnitSystemEnum.Metric ? distanceInUnitSystem : distanceInUnitSystem / MeterToInchFactor;
            return distanceInMeters;
        }

        /// <summary>
        /// Convert a double value to a string for showing info in forms/windows and store in file
        /// This function exists to ensure that all current and future double converstions handles NOT USA-cultures
        /// </summary>
        /// <param name="fieldValue">Value to convert</param>
        /// <param name="formatString">Default is null - provide your wanted formatting like "F2" - 2 decimnals after comma</param>
        /// <returns>String representation of double input - ready for file outputs or showing in a localized form</returns>
        public static string ConvertToInvariantCultureFormat(double fieldValue, string formatString = null)
        {
            string convertedDoubleString;
            if (string.IsNullOrEmpty(formatString))
            {
                // Invariant culture always writes '.' as the decimal separator, whatever the
                // user's locale.
                convertedDoubleString = fieldValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                convertedDoubleString = fieldValue.ToString(formatString, CultureInfo.InvariantCulture);
            }
            return convertedDoubleString;
        }

        /// <summary>
        /// Convert a velocity in meters per second, into a velocity as meters per microseconds, PER DEFINITION - no other format is accepted
        /// </summary>
        /// <param name="velocityInMetersPerSecond">Velocity in meters pr. second (m/s eg. 1/1000000 m/µs) </param>
        /// <returns>Velocity as meters per microseconds (m/µs)</returns>
        public static int SoilVelicityAsMetersPerMicrosecond(ulong velocityInMetersPerSecond)
        {
            // Integer division drops any fraction, for example 2500000 -> 2. Results above
            // int.MaxValue do not fit after the cast.
            return (int)(velocityInMetersPerSecond / 1_000_000);
        }
        
        /// <summary>
        /// Convert a string to a double value using NOT USA-culture
        /// This function exists to ensure that all current and future double conversions handles NOT USA-cultures
        /// </summary>
        /// <param name="fieldValue">Value to convert </param>
        /// <param name="result">double representation of the input string value </param>
        /// <returns>true with success - otherwise false</returns>
        public static bool TryConvertToDoubleFromInvariantCulture(string fieldValue, out double result)
        {
            // NumberStyles.Any accepts thousands separators, currency symbols and exponents, and
            // parses with '.' as the decimal separator.
            return double.TryParse(fieldValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Read a value with a give key from a stream reader
        /// </summary>
        /// <param name="streamReader"></param>
        /// <param name="key"></param>
        /// <returns>Value as a string for a given key. Otherwise null if not found</returns>
        public static string ReadValue(StreamReader streamReader, string key)
        {
            string line = null;
            string pattern;

            // This reads at most one line, the next one, and does not search further for the key.
            // At end of stream it returns null.
            do
            {
                if (streamReader.EndOfStream)
                    break;

                pattern = streamReader.ReadLine();
                line = pattern;

            } while (pattern == null);

            if (line != null)
            {
                var keyValuePairArray = line.Split(':');

                // The line must contain exactly one ':'. The key is compared case-insensitively
                // after trimming, but the value is returned without trimming.
                if (keyValuePairArray != null && keyValuePairArray.Length == 2 && keyValuePairArray[0].Trim().ToUpper() == key.ToUpper())
                {
                    return keyValuePairArray[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Read a value with a give key from input text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <returns>Value as a string for a given key. Otherwise null if not found</returns>
        public static string ReadValue(string text,
            string key)
        {
            //Find key - key: value<enter> and return value as return argument for call
            int foundKeyPosition = text.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            // Matches the first occurrence anywhere in the text, ignoring case, including inside a
            // longer word.
            if (foundKeyPosition >= 0)
            {
                int enterAfterFoundKeyPosition = text.IndexOf('\n', foundKeyPosition);
                string value;
                if (enterAfterFoundKeyPosition >= 0)
                {
                    // The value starts one character past the key, which skips the separator. It
                    // ends before the '\n'.
                    value = text.Substring(foundKeyPosition + key.Length + 1, enterAfterFoundKeyPosition - key.Length - foundKeyPosition - 1);
                }
                else
                {
                    // With no newline after the key, the value runs to the end of the text.
                    value = text.Substring(foundKeyPosition + (key.Length) + 1);
                }
                return value;
            }
            return null;
        }

        /// <summary>
        /// Parallel async functions are run in in batches of size numberOfTasksConcurrent
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="numberOfTasksConcurrent">size of the batch </param>
        /// <param name="inputList">input values that will be evaluated in parallel </param>
        /// <param name="asyncFunc">function, that returns resultStatus on whether the operation was successful or not and may contain a return value </param>
        /// <returns></returns>
        public static async Task<ResultStatus> RunLimitedNumberAtATime<T>(int numberOfTasksConcurrent, IEnumerable<T> inputList, Func<T, ResultStatus> asyncFunc)
        {
            // A limit of zero or below runs one task at a time.
            if (numberOfTasksConcurrent <= 0)
                numberOfTasksConcurrent = 1;

            Queue<T> inputQueue = new Queue<T>(inputList);

            //doing x at a time
            List<Task<ResultStatus>> runningTasks = new List<Task<ResultStatus>>(numberOfTasksConcurrent);
            for (int i = 0; i < numberOfTasksConcurrent && inputQueue.Count > 0; i++)
            {
                T input = inputQueue.Dequeue();
                // The local copy gives each closure its own input. Task.Run executes the
                // synchronous function on the thread pool.
                runningTasks.Add(Task.Run(() => asyncFunc(input)));
            }

            ResultStatus resStatus = new ResultStatus();
            List<object> returnValues = new List<object>();
            while (inputQueue.Count > 0)
            {
                // As soon as any task finishes, another input is started, so up to
                // numberOfTasksConcurrent run at once.
                Task<ResultStatus> completedTask = await Task.WhenAny(runningTasks);
                // Only the first failure's error is kept. Return values from later successful
                // tasks are still collected.
                if (completedTask.Result.Success != SuccessEnum.Success && resStatus.Success == SuccessEnum.Success)
                {
                    resStatus.Success = SuccessEnum.Error;
                    resStatus.Error = completedTask.Result.Error;
                }
                else
                {
                    if (!(completedTask.Result.ReturnValue is null))
                        returnValues.Add(completedTask.Result.ReturnValue);
                }

                runningTasks.Remove(completedTask);

                T input = inputQueue.Dequeue();
                runningTasks.Add(Task.Run(() => asyncFunc(input)));
            }

            //wait for the rest
            await Task.WhenAll(runningTasks);
            foreach (Task<ResultStatus> r in runningTasks)
            {
                if (r.Result.Success != SuccessEnum.Success && resStatus.Success == SuccessEnum.Success)
                {
                    resStatus.Success = SuccessEnum.Error;
                    resStatus.Error = r.Result.Error;
                }
                else if (!(r.Result.ReturnValue is null))
                {
                    returnValues.Add(r.Result.ReturnValue);
                }
            }
            // Return values are ordered by completion for the early tasks and by start for the
            // final batch, not by input order.
            resStatus.ReturnValue = returnValues;
            return resStatus;
        }
    }
}
