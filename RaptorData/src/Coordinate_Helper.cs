namespace RaptorData
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QuadaLor.Core;

    /// <summary>
    /// Helper methods for coordinate and distance calculations.
    /// </summary>
    public class CoordinateHelper
    {
        /// <summary>
        /// The average radius of the earth given in km.
        /// </summary>
        internal const double radius = 6371.21;

        #region Static methods

        #region GPS calculations

        /// <summary>
        /// Calculate receiver distance with Haversine formula. 
        /// Calculates the distance between two points, which are specified in decimal degrees latitude/longitude in an orthodromic distance representation. 
        /// With Haversine formula it is possible to calculate the distance between two points on the earth, taking
        /// into account the spherical form of the earth (Which is not exactly a sphere). The altitude is NOT used in this formula.
        /// </summary>
        /// <param name="latitude1">Starting position latitude</param>
        /// <param name="longitude1">Starting position longitude</param>
        /// <param name="altitude1">Starting position altitude</param>
        /// <param name="latitude2">End position latitude</param>
        /// <param name="longitude2">End position longitude</param>
        /// <param name="altitude2">End position altitude</param>
        /// <returns>Returns the distance in meters.</returns>
        public static double CalculateGeoLocationDistance(double latitude1, double longitude1, double altitude1, double latitude2, double longitude2, double altitude2)
        {
            // The argument order swaps to longitude first to match GetDistance. The altitudes are
            // accepted but not used.
            return GetDistance(longitude1, latitude1, longitude2, latitude2);
        }

        /// <summary>
        /// Calculates the great circle distance in meters between two positions using the Haversine formula.
        /// </summary>
        /// <param name="longitude">Longitude coordinate for the starting position.</param>
        /// <param name="latitude">Latitude coordinate for the starting position.</param>
        /// <param name="otherLongitude">Longitude coordinate for the end position.</param>
        /// <param name="otherLatitude">Latitude coordinate for the end position.</param>
        /// <returns>The distance in meters.</returns>
        private static double GetDistance(double longitude, double latitude, double otherLongitude, double otherLatitude)
        {
            double dLat1InRad = latitude * (Math.PI / 180);
            double dLong1InRad = longitude * (Math.PI / 180);
            double dLat2InRad = otherLatitude * (Math.PI / 180);
            double dLong2InRad = otherLongitude * (Math.PI / 180);

            double dLongitude = dLong2InRad - dLong1InRad;
            double dLatitude = dLat2InRad - dLat1InRad;

            // Intermediate result a.
            double a = Math.Pow(Math.Sin(dLatitude / 2), 2) + Math.Cos(dLat1InRad) * Math.Cos(dLat2InRad) * Math.Pow(Math.Sin(dLongitude / 2), 2);

            // Intermediate result c (great circle distance in Radians).
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            // Distance in meters.
            const double kEarthRadiusMeters = 6376500;
            return kEarthRadiusMeters * c;
        }

        /// <summary>
        /// Calculate cartesian (static) distance between two points
        /// </summary>
        /// <param name="x1">X-coordinate of the first point.</param> 
        /// <param name="y1">Y-coordinate of the first point.</param> 
        /// <param name="z1">z-coordinate of the first point.</param> 
        /// <param name="x2">X-coordinate of the second point.</param> 
        /// <param name="y2">Y-coordinate of the second point.</param> 
        /// <param name="z2">z-coordinate of the second point.</param> 
        /// <returns>Returns the distance between the two points.</returns>
        public static double CalculateCartesianDistance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Return the calculated distance
            return Math.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)) + ((z2 - z1) * (z2 - z1)));
        }

        /// <summary>
        /// Calculates the distance between the two positions (X, Y and Z).
        /// </summary>
        /// <param name="pos1">Position 1.</param>
        /// <param name="pos2">Position 2.</param>
        /// <returns>The distance between the Position 1 and Position 2.</returns>
        public static double CalculateDistance(QuadaLor.Core.Position3D pos1, QuadaLor.Core.Position3D pos2)
        {
            return Math.Sqrt(Math.Pow(pos2.X - pos1.X, 2) + Math.Pow(pos2.Y - pos1.Y, 2) + Math.Pow(pos2.Z - pos1.Z, 2));
        }

        /// <summary>
        /// Method for calculating position data for each trace from the collected position data.
        /// </summary>
        /// <param name="positioningSystem">Positioning system used.</param>
        /// <param name="coordinateList">CoordinateTraceInfo list with all the collected position data.</param>
        /// <param name="maxTraceNumber">For how many traces the Position file should be made.</param>
        /// <param name="minimumDistanceBetweenSavedPositions">What is the minimum distance between two saved positions for them to be saved to the file.</param>
        /// <param name="error">Will return an error if process fails.</param>
        /// <param name="calculateDistanceBetweenEachPositionInResult">If distance between each position should be calculted and returned in the result (Used in the position control window).</param>
        /// <returns>The coordinate positions for each saved trace number and the average distance between each trace.</returns>
        public static CoordinateTraceInfoListAndProperties CalculatePositionAndTraceDataList(PositioningSystemEnum positioningSystem, List<CoordinateTraceInfo> coordinateList, uint maxTraceNumber, double minimumDistanceBetweenSavedPositions, out string error, bool calculateDistanceBetweenEachPositionInResult = false)
        {
            error = null;

            // A maxTraceNumber of 0 means no limit. Otherwise readings after that trace are
            // dropped before the minimum-count check.
            if (maxTraceNumber > 0)
            {
                coordinateList = coordinateList?.Where(o => o.TraceNumber <= maxTraceNumber).ToList();
            }

            var firstValidCoordinate = coordinateList?.Where(o => o.TraceNumber != 0).FirstOrDefault();
            // Needs at least two readings and at least one with a non-zero trace number. Trace
            // number 0 marks readings taken before the first trace, and these are skipped.
            if (coordinateList == null || coordinateList.Count <= 1 || firstValidCoordinate == null)
            {
                error = $"There are too few valid traces and coordinates to create a position file. Traces and coordinates in source file: {(coordinateList == null ? 0 : coordinateList.Count)}. Minimum amount is 2!";
                return null;
            }

            // Full coordinate list_no_duplicates
            List<CoordinateTraceInfo> coordinateList_no_duplicates = new List<CoordinateTraceInfo>();

            CoordinateTraceInfo fix_coordinate = null;

            // First we need to locate all the positions that have multiple positions for the same trace and create a mean value position
            List<uint> fixPointsList = coordinateList
                .GroupBy(x => x.TraceNumber)
                .Where(g => g.Key != 0 && g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            // Check if first and last trace number exists in the list - If not insert
            if (!fixPointsList.Contains(firstValidCoordinate.TraceNumber))
            {
                fixPointsList.Insert(0, firstValidCoordinate.TraceNumber);
            }

            if (!fixPointsList.Contains(coordinateList[coordinateList.Count - 1].TraceNumber))
            {
                fixPointsList.Add(coordinateList[coordinateList.Count - 1].TraceNumber);
            }

            // Each fix trace is collapsed to one point whose coordinates are the per-axis medians
            // of its readings. For an even count the two middle values are averaged, for an odd
            // count both indices hit the same element. Example: with 4 readings the indices are
            // 4/2=2 and 3/2=1, so elements 1 and 2 are averaged; with 3 readings both are 1.
            int i = 0;
            while (i < fixPointsList.Count)
            {
                // The query is lazy and reads fixPointsList[i] when it runs, so it must be
                // evaluated before i is incremented. A fix trace number always exists in
                // coordinateList, so First() has an element.
                var valuesForSameTraceNumber = coordinateList.Where(o => o.TraceNumber == fixPointsList[i]);
                var numberOfValuesForTrace = valuesForSameTraceNumber.Count();
                var compareTemplate = valuesForSameTraceNumber.First();

                fix_coordinate = new CoordinateTraceInfo(fixPointsList[i]) { GpsFix = compareTemplate.GpsFix };
                // Each axis is sorted on its own, so the merged point may combine X, Y and Z taken
                // from different readings.
                var longitude = valuesForSameTraceNumber.OrderBy(p => p.LatitudeOrY);
                fix_coordinate.LatitudeOrY = longitude.ElementAt(numberOfValuesForTrace / 2).LatitudeOrY + longitude.ElementAt((numberOfValuesForTrace - 1) / 2).LatitudeOrY;
                fix_coordinate.LatitudeOrY /= 2;

                var latitude = valuesForSameTraceNumber.OrderBy(p => p.LongitudeOrX);
                fix_coordinate.LongitudeOrX = latitude.ElementAt(numberOfValuesForTrace / 2).LongitudeOrX + latitude.ElementAt((numberOfValuesForTrace - 1) / 2).LongitudeOrX;
                fix_coordinate.LongitudeOrX /= 2;

                var altitude = valuesForSameTraceNumber.OrderBy(p => p.AltitudeOrZ);
                fix_coordinate.AltitudeOrZ = altitude.ElementAt(numberOfValuesForTrace / 2).AltitudeOrZ + altitude.ElementAt((numberOfValuesForTrace - 1) / 2).AltitudeOrZ;
                fix_coordinate.AltitudeOrZ /= 2;

                coordinateList_no_duplicates.Add(fix_coordinate);

                i++;
            }

            // Create trace point list closer to what is to be used for trace points
            var fullList = new List<CoordinateTraceInfo>();
            int currentTraceIndex = 0;
            int indexOfFirstValidLocation = 0;
            indexOfFirstValidLocation = 0;
            uint currentTraceNumber = coordinateList_no_duplicates[0].TraceNumber;           
            // Leading readings with trace number 0 are skipped so that they are not matched
            // against the first fix point.
            while (indexOfFirstValidLocation < coordinateList.Count && coordinateList[indexOfFirstValidLocation].TraceNumber == 0)
            {
                indexOfFirstValidLocation++;
            }

            fix_coordinate = null;

            // fullList replaces each run of readings of the current fix trace with its single
            // merged point and copies other readings as they are. It only matches fix points in
            // the order of coordinateList_no_duplicates, so a fix trace that shows up out of
            // sequence is copied as ordinary readings.
            for (i = indexOfFirstValidLocation; i < coordinateList.Count; i++)
            {
                var c = coordinateList[i];

                if (c.TraceNumber == currentTraceNumber)
                {
                    fullList.Add(coordinateList_no_duplicates[currentTraceIndex]);
                    // Skip the rest of this fix trace's run. The loop relies on a trace's
                    // duplicate readings being adjacent in coordinateList.
                    while (i < coordinateList.Count && coordinateList[i].TraceNumber == currentTraceNumber)
                    {
                        i++;
                    }

                    i--;        // Reduce by one since the for loop incerment it one further one slot.
                    fix_coordinate = coordinateList_no_duplicates[currentTraceIndex];

                    // The index is not moved past the last fix point, so any trailing readings
                    // after the last fix point are copied unchanged.
                    if (coordinateList_no_duplicates.Count > currentTraceIndex + 1)
                    {
                        currentTraceNumber = coordinateList_no_duplicates[++currentTraceIndex].TraceNumber;
                    }
                }
                else
                {
                    fullList.Add(c);
                }
            }

            List<DistanceInfo> distanceFullList = new List<DistanceInfo>();
            double currentDistance = 0;
            fix_coordinate = coordinateList_no_duplicates[0];      // Reset to first position
            // First pass: sum the path length of each segment between consecutive fix points
            // through every intermediate reading, to give a distance per trace for that segment.
            // Example: 10 m walked between traces 100 and 300 gives DistancePerTrace 10/200 =
            // 0.05.
            for (i = 1, currentTraceIndex = 1; i < coordinateList_no_duplicates.Count; i++)
            {
                currentDistance = 0;
                // The inner loop includes the reading that has the next fix point's trace number,
                // so that reading closes this segment.
                while (currentTraceIndex < fullList.Count && fullList[currentTraceIndex].TraceNumber <= coordinateList_no_duplicates[i].TraceNumber)
                {
                    var currentFullListItem = fullList[currentTraceIndex];
                    switch (positioningSystem)
                    {
                        // default(PositioningSystemEnum) is the enum's zero value and is measured
                        // the same way as a total station, with 3D Euclidean distance in the
                        // coordinate units.
                        case default(PositioningSystemEnum):
                        case PositioningSystemEnum.TotalStation:
                            {
                                currentDistance += Math.Sqrt((Math.Pow((currentFullListItem.LongitudeOrX - fix_coordinate.LongitudeOrX), 2)) + (Math.Pow((currentFullListItem.LatitudeOrY - fix_coordinate.LatitudeOrY), 2)) +
                                                             Math.Pow((currentFullListItem.AltitudeOrZ - fix_coordinate.AltitudeOrZ), 2));
                                break;
                            }
                        case PositioningSystemEnum.GPS:
                            {
                                // GPS distance is the haversine surface distance; altitude is
                                // ignored.
                                var distance = CoordinateHelper.CalculateGeoLocationDistance(fix_coordinate.LatitudeOrY, fix_coordinate.LongitudeOrX, fix_coordinate.AltitudeOrZ, currentFullListItem.LatitudeOrY, currentFullListItem.LongitudeOrX, currentFullListItem.AltitudeOrZ);
                                currentDistance += distance;
                                break;
                            }
                        default:
                            break;
                    }

                    fix_coordinate = currentFullListItem;
                    currentTraceIndex++;
                }

                distanceFullList.Add(new DistanceInfo
                {
                    Distance = currentDistance,
                    Traces = coordinateList_no_duplicates[i].TraceNumber - coordinateList_no_duplicates[i - 1].TraceNumber,
                    DistancePerTrace = currentDistance / (coordinateList_no_duplicates[i].TraceNumber - coordinateList_no_duplicates[i - 1].TraceNumber)
                });

                fix_coordinate = coordinateList_no_duplicates[i];
                // Step back one so the next segment begins at the reading that closed this one,
                // which is its fix point, giving a zero first step.
                currentTraceIndex--;        // Must decrese by one, since the for loop incerment it once.
            }

            var finalList = new CoordinateTraceInfoListAndProperties(calculateDistanceBetweenEachPositionInResult);
            fix_coordinate = fullList[0];
            finalList.CoordinateTraceList.Add(fix_coordinate);
            double averageDistanceBetweenEachTrace = 0;
            double cumulatedDistance = 0;
            currentDistance = 0;
            // Go through each segment between the fixed positions
            for (i = 1, currentTraceIndex = 1; i < coordinateList_no_duplicates.Count; i++)
            {
                currentDistance = cumulatedDistance = 0;

                // Go through each item in between the fixed positions
                while (currentTraceIndex < fullList.Count && fullList[currentTraceIndex].TraceNumber <= coordinateList_no_duplicates[i].TraceNumber)
                {
                    var currentFullListItem = fullList[currentTraceIndex];
                    switch (positioningSystem)
                    {
                        case default(PositioningSystemEnum):
                        case PositioningSystemEnum.TotalStation:
                            {
                                currentDistance += Math.Sqrt((Math.Pow((currentFullListItem.LongitudeOrX - fix_coordinate.LongitudeOrX), 2)) + (Math.Pow((currentFullListItem.LatitudeOrY - fix_coordinate.LatitudeOrY), 2)) +
                                                             Math.Pow((currentFullListItem.AltitudeOrZ - fix_coordinate.AltitudeOrZ), 2));
                                break;
                            }
                        case PositioningSystemEnum.GPS:
                            {
                                var distance = CoordinateHelper.CalculateGeoLocationDistance(fix_coordinate.LatitudeOrY, fix_coordinate.LongitudeOrX, fix_coordinate.AltitudeOrZ, currentFullListItem.LatitudeOrY, currentFullListItem.LongitudeOrX, currentFullListItem.AltitudeOrZ);
                                currentDistance += distance;
                                break;
                            }
                        default:
                            break;
                    }

                    // Check if the distance is larger or equal to the current minimum distance coordinate is to be saved
                    if (currentDistance >= minimumDistanceBetweenSavedPositions)
                    {
                        cumulatedDistance += currentDistance;
                        averageDistanceBetweenEachTrace += currentDistance;

                        uint traceNumber;
                        if (positioningSystem == PositioningSystemEnum.TotalStation)
                        {
                            // For a total station the saved trace number is recalculated from the
                            // distance covered within the segment, rounded to the nearest trace,
                            // and shifted by the segment's starting fix trace. Example: 0.37 m at
                            // 0.05 m per trace gives 7 with remainder 0.02, which is not more than
                            // 0.025, so trace start+7.
                            traceNumber = (uint)(cumulatedDistance / distanceFullList[i - 1].DistancePerTrace);
                            // The distance is rounded to 4 decimals before taking the remainder so
                            // that floating-point noise near a whole multiple does not push the
                            // result up a trace.
                            if (Math.Round(cumulatedDistance, 4) % distanceFullList[i-1].DistancePerTrace > (distanceFullList[i - 1].DistancePerTrace/2))
                            {
                                traceNumber++;
                            }
                            traceNumber += coordinateList_no_duplicates[i - 1].TraceNumber;
                        }
                        else
                        {
                            // GPS readings keep the trace number they were recorded with.
                            traceNumber = currentFullListItem.TraceNumber;
                        }

                        // Only add the position if it's lower or equal to the trace number position of the next fix point
                        if (traceNumber <= coordinateList_no_duplicates[i].TraceNumber)
                        {
                            finalList.CoordinateTraceList.Add(
                                new CoordinateTraceInfo(traceNumber)
                                {
                                    GpsFix = currentFullListItem.GpsFix,
                                    LongitudeOrX = currentFullListItem.LongitudeOrX,
                                    LatitudeOrY = currentFullListItem.LatitudeOrY,
                                    AltitudeOrZ = currentFullListItem.AltitudeOrZ,
                                    DateAndTime = currentFullListItem.DateAndTime
                                });

                            if (calculateDistanceBetweenEachPositionInResult)
                            {
                                finalList.DistanceBetweenPositions.Add(currentDistance);
                            }
                        }
                        currentDistance = 0;
                    }

                    fix_coordinate = currentFullListItem;
                    currentTraceIndex++;
                }
            }

            // If there's a remaining currentDistance (for example if the last trace doesn't have a GPS-fix), then add it as a saved distance.
            if (currentDistance > 0 && fullList[currentTraceIndex - 1].TraceNumber > finalList.CoordinateTraceList[finalList.CoordinateTraceList.Count - 1].TraceNumber)
            {
                finalList.CoordinateTraceList.Add(fullList[currentTraceIndex - 1]);

                if (calculateDistanceBetweenEachPositionInResult)
                {
                    finalList.DistanceBetweenPositions.Add(currentDistance);
                }
                cumulatedDistance += currentDistance;
            }

            // Finally save the average distance
            finalList.AverageDistanceBetweenEachTrace = averageDistanceBetweenEachTrace / (finalList.CoordinateTraceList[finalList.CoordinateTraceList.Count-1].TraceNumber - finalList.CoordinateTraceList[0].TraceNumber);
            
            // error is never set after the early return, so this branch always returns finalList.
            if (string.IsNullOrEmpty(error))
            {
                return finalList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a start and an end position for a swath when no positioning system is used.
        /// </summary>
        /// <param name="swathNumber">Swath number.</param>
        /// <param name="channel">Channel data.</param>
        /// <param name="arrayWidth">Width of the array.</param>
        /// <param name="maxTraceNumber">Maximum number of traces.</param>
        /// <param name="error">Error for the positioning.</param>
        /// <returns>The coordinate trace info and properties.</returns>
        public static CoordinateTraceInfoListAndProperties CreatePositionsForNoPositionSystem(int swathNumber, ChannelData channel, double arrayWidth, uint maxTraceNumber, out string error)
        {
            error = null;

            CoordinateTraceInfoListAndProperties finalList_result = new CoordinateTraceInfoListAndProperties(true);
            CoordinateTraceInfo currentCoordinate;

            // Calculate the lateral position of the Y-coordinate primarilly.
            var pos = new QuadaLor.Core.Position3D()
            {
                X = 0,
                Y = -(swathNumber - 1) * arrayWidth,
                Z = 0,
            };

            // First coordinate is always the same. (Zero position)
            currentCoordinate = new CoordinateTraceInfo(1)
            {
                LongitudeOrX = pos.X,
                LatitudeOrY = pos.Y,
                AltitudeOrZ = pos.Z
            };

            finalList_result.CoordinateTraceList.Add(currentCoordinate);

            // Second coordinate just move pos.X to the end of the length of the surveyed track.
            pos.X = (maxTraceNumber - 1) * channel.RealDistanceIntervalFromHeaderFile;

            currentCoordinate = new CoordinateTraceInfo(maxTraceNumber)
            {
                LongitudeOrX = pos.X,
                LatitudeOrY = pos.Y,
                AltitudeOrZ = pos.Z
            };

            finalList_result.CoordinateTraceList.Add(currentCoordinate);

            // Create distance between positions
            finalList_result.DistanceBetweenPositions.Add((double)(pos.X));
            // Equals the header distance interval whenever maxTraceNumber is greater than 1. When
            // maxTraceNumber is 1 the span is zero and the division gives NaN.
            finalList_result.AverageDistanceBetweenEachTrace = pos.X / (finalList_result.CoordinateTraceList[finalList_result.CoordinateTraceList.Count - 1].TraceNumber - finalList_result.CoordinateTraceList[0].TraceNumber);

            if (string.IsNullOrEmpty(error))
            {
                return finalList_result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convert WGS-84 geodetic reference system latitude and longitude into cartesian coordinates centered at latitude.
        /// </summary>
        /// <param name="centerLatitude">Latitude to center the map on.</param>
        /// <param name="latitudeDiff">Latitude position which is to be converted.</param>
        /// <param name="longitudeDiff">Longitude position which is to be converted.</param>
        /// <param name="northing">Returns how many meters the position is to the north/south of the center latitude (former x-coordinate).</param>
        /// <param name="easting">Returns how many meters the position is to the east/west of the center latitude. (former y-coordinate).</param>
        public static void ConvertCoordinateFromLatAndLong(double centerLatitude, double latitudeDiff, double longitudeDiff, out double northing, out double easting)
        {
            double semimajorAxis = EllipsoidDefinitions.WGS84.SemimajorAxis;
            double squareOfEccentricity = EllipsoidDefinitions.WGS84.SquareOfEccentricity;
            double sinOfCenterLatitude = Math.Sin(centerLatitude.ToRadians());

            // Get N-S first
            double temp = 1.0 - (squareOfEccentricity * sinOfCenterLatitude * sinOfCenterLatitude);

            // Calculate northing for latitude difference using equation 1 (Value identical to M).
            northing = (latitudeDiff).ToRadians() * (semimajorAxis * (1 - squareOfEccentricity) / (Math.Sqrt(temp * temp * temp)));

            // Now calculate easting for longitude using equation 2. (Value identical to N * cos(centerLatitude))
            easting = (longitudeDiff).ToRadians() * (semimajorAxis / Math.Sqrt(temp)) * Math.Cos(centerLatitude.ToRadians());
        }

        /// <summary>
        /// Calculate the bearing between two (x,y)-position.
        /// </summary>
        /// <param name="x1">x-position 1.</param>
        /// <param name="y1">y-position 1.</param>
        /// <param name="x2">x-position 2.</param>
        /// <param name="y2">y-position 2.</param>
        /// <returns>Returns the bearing. Zero degree is north and 90 degrees is east.</returns>
        public static double CalculateBearingForCarthesianCoordinates(double x1, double y1, double x2, double y2)
        {
            double xDiff = x2 - x1;
            double yDiff = y2 - y1;
            // Atan2(yDiff, xDiff) measures the angle from the X axis, so it reads as north only
            // when X points north. A negative result is shifted into 0..360.
            double bearing = Math.Atan2(yDiff, xDiff) * 180 / Math.PI;
            if (bearing < 0)
            {
                bearing += 360;
            }

            return bearing;
        }

        /// <summary>
        /// Convert latitude and longitude to UTM.
        /// </summary>
        /// <param name="latitude">Latitude position.</param>
        /// <param name="longitude">Longitude position.</param>
        /// <returns>UTM information.</returns>
        public static UTMInfo ConvertLLToUTM(double latitude, double longitude)
        {
            double northing, easting;
            string zone;
            LLtoUTM(EllipsoidDefinitions.WGS84, latitude, longitude, out northing, out easting, out zone);
            return new UTMInfo(northing, easting, zone);
        }

        /// <summary>
        /// Method for converting position received from the total station device to a position which the software can work with.
        /// </summary>
        /// <param name="pos">Normal totalstation position.</param>
        /// <returns>A copy of the position.</returns>
        public static Position3D ConvertTotalStationPositionToNormalizedPosition(Position3D pos)
        {
            return new Position3D()
            {
                X = pos.X,
                Y = pos.Y,
                Z = pos.Z,
            };
        }

        /// <summary>
        /// Converts a latitude/longitude position to UTM northing, easting and zone.
        /// </summary>
        /// <param name="referenceEllipsoid">Reference ellipsoid used for the conversion.</param>
        /// <param name="Lat">Latitude position.</param>
        /// <param name="Long">Longitude position.</param>
        /// <param name="UTMNorthing">Returns the UTM northing.</param>
        /// <param name="UTMEasting">Returns the UTM easting.</param>
        /// <param name="UTMZone">Returns the UTM zone.</param>
        private static void LLtoUTM(EllipsoidInfo referenceEllipsoid, double Lat, double Long, out double UTMNorthing, out double UTMEasting, out string UTMZone)
        {
            double a = referenceEllipsoid.SemimajorAxis;
            double eccSquared = referenceEllipsoid.SquareOfEccentricity;

            double k0 = 0.9996;

            // Make sure the longitude is between -180.00 .. 179.9
            double LongTemp = (Long + 180) - (int)((Long + 180) / 360) * 360 - 180; // -180.00 .. 179.9

            double LatRad = Extensions.ToRadians(Lat);
            double LongRad = Extensions.ToRadians(LongTemp);
            double LongOriginRad;
            int ZoneNumber;

            // Standard zones are 6 degrees wide starting at -180. Example: longitude 10 gives
            // (190/6)+1 = 32.
            ZoneNumber = (int)((LongTemp + 180) / 6) + 1;

            // Zone 32 is widened between latitudes 56 and 64 for longitudes 3 to 12, overriding
            // the 6-degree rule.
            if (Lat >= 56.0 && Lat < 64.0 && LongTemp >= 3.0 && LongTemp < 12.0)
            {
                ZoneNumber = 32;
            }

            // Special zones for Svalbard
            if (Lat >= 72.0 && Lat < 84.0)
            {
                if (LongTemp >= 0.0 && LongTemp < 9.0)
                {
                    ZoneNumber = 31;
                }
                else if (LongTemp >= 9.0 && LongTemp < 21.0)
                {
                    ZoneNumber = 33;
                }
                else if (LongTemp >= 21.0 && LongTemp < 33.0)
                {
                    ZoneNumber = 35;
                }
                else if (LongTemp >= 33.0 && LongTemp < 42.0)
                {
                    ZoneNumber = 37;
                }
            }

            // Central meridian of the zone. Example: zone 32 gives 31*6-180+3 = 9 degrees.
            LongOriginRad = Extensions.ToRadians((((ZoneNumber - 1) * 6) - 180 + 3));  // +3 puts origin in middle of zone

            UTMZone = string.Format("{0}{1}", ZoneNumber, UTMLetterDesignator(Lat));

            double eccPrimeSquared = (eccSquared) / (1 - eccSquared);

            double N = a / Math.Sqrt(1 - (eccSquared * Math.Sin(LatRad) * Math.Sin(LatRad)));
            double T = Math.Tan(LatRad) * Math.Tan(LatRad);
            double C = eccPrimeSquared * Math.Cos(LatRad) * Math.Cos(LatRad);
            double A = Math.Cos(LatRad) * (LongRad - LongOriginRad);

            // M is the meridian arc length from the equator, given by a series in the
            // eccentricity.
            double M = a * ((1 - eccSquared / 4 - 3 * eccSquared * eccSquared / 64 - 5 * eccSquared * eccSquared * eccSquared / 256) * LatRad - (3 * eccSquared / 8 + 3 * eccSquared * eccSquared / 32 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(2 * LatRad) + (15 * eccSquared * eccSquared / 256 + 45 * eccSquared * eccSquared * eccSquared / 1024) * Math.Sin(4 * LatRad) - (35 * eccSquared * eccSquared * eccSquared / 3072) * Math.Sin(6 * LatRad));

            // The false easting of 500000 m keeps eastings positive on both sides of the central
            // meridian, and k0 is the central scale factor.
            UTMEasting = (double)(k0 * N * (A + (1 - T + C) * A * A * A / 6 + (5 - 18 * T + T * T + 72 * C - 58 * eccPrimeSquared) * A * A * A * A * A / 120) + 500000.0);

            UTMNorthing = (double)(k0 * (M + N * Math.Tan(LatRad) * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * A * A * A * A / 24 + (61 - 58 * T + T * T + 600 * C - 330 * eccPrimeSquared) * A * A * A * A * A * A / 720)));

            if (Lat < 0)
            {
                // 10000000 meter offset for southern hemisphere
                UTMNorthing += 1.0E7;
            }
        }

        /// <summary>
        /// Calculate offset a cartesian coordinate by a distance and bearing.
        /// </summary>
        /// <param name="xPos">X-coordinate position.</param>
        /// <param name="yPos">Y-coordinate position.</param>
        /// <param name="distance">Distance between each position.</param>
        /// <param name="bearing">Bearing direction that the position will move in.</param>
        /// <returns>New coordinate. X and Y position.</returns>
        public static double[] OffsetCartesian(double xPos, double yPos, double distance, double bearing)
        {
            // Zero distance returns the input unchanged, without any trigonometric rounding.
            if (distance == 0)
            {
                return new double[] { xPos, yPos };
            }

            var rbearing = bearing.ToRadians();
            // Cos is applied to X and Sin to Y, so bearing 0 moves along +X. This is the same
            // angle convention as CalculateBearingForCarthesianCoordinates.
            var x = (Math.Cos(rbearing) * distance) + xPos;
            var y = (Math.Sin(rbearing) * distance) + yPos;
            return new double[] { x, y };
        }

        /// <summary>
        /// Calculate offset a latitude/longitude coordinate by a distance and bearing.
        /// </summary>
        /// <param name="latitude">Latitude position.</param>
        /// <param name="longitude">Longitude position.</param>
        /// <param name="distance">Distance between each position.</param>
        /// <param name="bearing">Bearing direction that the position will move in.</param>
        /// <returns>New coordinate. Latitude and longitude position.</returns>
        public static double[] OffsetGeoPoint(double latitude, double longitude, double distance, double bearing)
        {
            if (distance == 0)
            {
                return new double[] { latitude, longitude };
            }

            var distanceKM = distance / 1000;
            // The result is an angular distance in radians, not degrees, as the trigonometry below
            // requires.
            var metersToDegrees = distanceKM / radius;
            var brng = bearing.ToRadians();
            var lat = latitude.ToRadians();
            var lon = longitude.ToRadians();

            var sinLat = Math.Sin(lat);
            var cosLat = Math.Cos(lat);
            var sinMtD = Math.Sin(metersToDegrees);
            var cosMtD = Math.Cos(metersToDegrees);
            var sinbrng = Math.Sin(brng);
            var cosbrng = Math.Cos(brng);

            var sinLat2 = (sinLat * cosMtD) + (cosLat * sinMtD * cosbrng);
            var lat2 = Math.Asin(sinLat2);
            var y = sinbrng * sinMtD * cosLat;
            var x = cosMtD - (sinLat * sinLat2);
            var lon2 = lon + Math.Atan2(y, x);

            // Normalises the longitude into the range -180 to just under 180. Example: 190 gives
            // (730 % 360) - 180 = -170.
            return new double[] { lat2.ToDegrees(), (lon2.ToDegrees() + 540) % 360 - 180 };
        }

        /// <summary>
        /// This routine determines the correct UTM letter designator for the given latitude
        /// returns 'Z' if latitude is outside the UTM limits of 84N to 80S
        /// </summary>
        /// <param name="Lat">Latitude position.</param>
        /// <returns>Returns designator.</returns>
        private static char UTMLetterDesignator(double Lat)
        {
            char designator;
            // Each band covers 8 degrees. The ranges test upper bounds as well, so band X includes
            // exactly 84 and anything outside -80..84, including NaN, gives 'Z'.
            if ((84 >= Lat) && (Lat >= 72))
            {
                designator = 'X';
            }
            else if ((72 > Lat) && (Lat >= 64))
            {
                designator = 'W';
            }
            else if ((64 > Lat) && (Lat >= 56))
            {
                designator = 'V';
            }
            else if ((56 > Lat) && (Lat >= 48))
            {
                designator = 'U';
            }
            else if ((48 > Lat) && (Lat >= 40))
            {
                designator = 'T';
            }
            else if ((40 > Lat) && (Lat >= 32))
            {
                designator = 'S';
            }
            else if ((32 > Lat) && (Lat >= 24))
            {
                designator = 'R';
            }
            else if ((24 > Lat) && (Lat >= 16))
            {
                designator = 'Q';
            }
            else if ((16 > Lat) && (Lat >= 8))
            {
                designator = 'P';
            }
            else if ((8 > Lat) && (Lat >= 0))
            {
                designator = 'N';
            }
            else if ((0 > Lat) && (Lat >= -8))
            {
                designator = 'M';
            }
            else if ((-8 > Lat) && (Lat >= -16))
            {
                designator = 'L';
            }
            else if ((-16 > Lat) && (Lat >= -24))
            {
                designator = 'K';
            }
            else if ((-24 > Lat) && (Lat >= -32))
            {
                designator = 'J';
            }
            else if ((-32 > Lat) && (Lat >= -40))
            {
                designator = 'H';
            }
            else if ((-40 > Lat) && (Lat >= -48))
            {
                designator = 'G';
            }
            else if ((-48 > Lat) && (Lat >= -56))
            {
                designator = 'F';
            }
            else if ((-56 > Lat) && (Lat >= -64))
            {
                designator = 'E';
            }
            else if ((-64 > Lat) && (Lat >= -72))
            {
                designator = 'D';
            }
            else if ((-72 > Lat) && (Lat >= -80))
            {
                designator = 'C';
            }
            else
            {
                designator = 'Z';
            }

            return designator;
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Ellipsoid definitions for converting latitude/longitude into a plane with a center position being defined (utm)
    /// </summary>
    public static class EllipsoidDefinitions
    {
        /// <summary>
        /// WGS 84 ellipsoid.
        /// </summary>
        public static EllipsoidInfo WGS84 = new EllipsoidInfo { SemimajorAxis = 6378137, SquareOfEccentricity = 0.0066943799901413165 };
    }
    public class EllipsoidInfo
    {
        public double SemimajorAxis;
        public double SquareOfEccentricity;
    }
    public class DistanceInfo
    {
        public double Distance;
        public uint Traces;
        public double DistancePerTrace;
    }
    
}
