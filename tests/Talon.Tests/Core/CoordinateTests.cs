/*
 * Checks the static conversions of CoreCoordinateService and CoreService with numbers that can be
 * worked by hand: degrees to metres, bearings counterclockwise from the x axis, offsets along a
 * bearing with the longitude wrapped at the date line, trace coordinates looked up or interpolated
 * by trace number, distance along a swath, and metres to feet and back.
 */
using System.Collections.Generic;
using QuadaLor.Core;
using Xunit;

namespace Talon.Tests.Core
{
    /// <summary>
    /// Conversions that position traces (GPS degrees to metres, bearings, offsets, trace interpolation).
    /// </summary>
    public class CoordinateTests
    {
        [Fact]
        public void ConvertCoordinateFromLatAndLong_ScalesDegreesByTheWgs84RadiiAtTheCentre()
        {
            CoreCoordinateService.ConvertCoordinateFromLatAndLong(0, 1, 1, out double northing, out double easting);

            Assert.Equal(110574, northing, 0);
            Assert.Equal(111319, easting, 0);
        }

        [Fact]
        public void ConvertCoordinateFromLatAndLong_ShrinksEastingTowardsThePoles()
        {
            CoreCoordinateService.ConvertCoordinateFromLatAndLong(60, 0, 1, out double northing, out double easting);

            Assert.Equal(0, northing);
            // About 55800 m, near half the equatorial 111319 m, while the zero second argument
            // gives no northing.
            Assert.InRange(easting, 55790, 55810);
        }

        [Theory]
        [InlineData(1, 0, 0)]
        [InlineData(0, 1, 90)]
        [InlineData(-1, 0, 180)]
        [InlineData(0, -1, 270)]
        public void CalculateBearingForCarthesianCoordinates_IsCounterclockwiseFromXInZeroTo360(double x2, double y2, double expected)
        {
            // Bearing from the origin: +x gives 0, +y gives 90, −x gives 180 and −y gives 270,
            // checked to 9 decimals.
            Assert.Equal(expected, CoreCoordinateService.CalculateBearingForCarthesianCoordinates(0, 0, x2, y2), 9);
        }

        [Fact]
        public void OffsetCartesian_MovesAlongTheBearingOfCalculateBearing()
        {
            // From (1, 2), 10 units at bearing 90 move along y only, giving (1, 12) under the
            // bearing rule above.
            double[] moved = CoreCoordinateService.OffsetCartesian(1, 2, 10, 90);

            Assert.Equal(1, moved[0], 9);
            Assert.Equal(12, moved[1], 9);
        }

        [Fact]
        public void OffsetGeoPoint_WrapsLongitudeAcrossTheDateLine()
        {
            // 1000 m east is about 0.009° at the equator, so 179.999 goes past 180 to about
            // −179.992, inside [−180, −179.99], and the latitude stays 0.
            double[] moved = CoreCoordinateService.OffsetGeoPoint(0, 179.999, 1000, 90);

            Assert.Equal(0, moved[0], 6);
            Assert.InRange(moved[1], -180, -179.99);
        }

        [Fact]
        public void GetCoordinateForTraceNumber_GivesTheExactEntry_AndNullOutsideTheList()
        {
            var coordinates = new List<CoordinateTraceInfo>
            {
                new CoordinateTraceInfo(10) { LatitudeOrY = 1 },
                new CoordinateTraceInfo(20) { LatitudeOrY = 2 },
            };

            // An exact trace number returns that very entry; traces before the first (5) or after
            // the last (21) give null, with no extrapolation.
            Assert.Same(coordinates[1], CoreService.GetCoordinateForTraceNumber(20, coordinates));
            Assert.Null(CoreService.GetCoordinateForTraceNumber(5, coordinates));
            Assert.Null(CoreService.GetCoordinateForTraceNumber(21, coordinates));
        }

        [Fact]
        public void GetCoordinateForTraceNumber_InterpolatesLinearlyBetweenEntries()
        {
            var coordinates = new List<CoordinateTraceInfo>
            {
                new CoordinateTraceInfo(10) { LatitudeOrY = 0, LongitudeOrX = 20 },
                new CoordinateTraceInfo(20) { LatitudeOrY = 10, LongitudeOrX = 0 },
            };

            // Trace 12 lies 2/10 of the way from 10 to 20: Y = 0 + 0.2 × 10 = 2 and X = 20 − 0.2 ×
            // 20 = 16.
            var between = CoreService.GetCoordinateForTraceNumber(12, coordinates);

            Assert.Equal(2, between.LatitudeOrY, 9);
            Assert.Equal(16, between.LongitudeOrX, 9);
        }

        [Fact]
        public void GetDistanceFromSwathStartForTraceNumber_AddsYStepsAndExtrapolatesBetweenEntries()
        {
            var coordinates = new List<CoordinateTraceInfo>
            {
                new CoordinateTraceInfo(0) { LatitudeOrY = 0, LongitudeOrX = 0 },
                new CoordinateTraceInfo(100) { LatitudeOrY = 2, LongitudeOrX = 50 },
                new CoordinateTraceInfo(200) { LatitudeOrY = 1 },
            };

            // X is ignored. At 100 the distance is the Y step 2. At 110 it is 2 + 10 × (2/100) =
            // 2.2, at the rate of the segment before. Past the last entry it is 2 + |1 − 2| = 3.
            Assert.Equal(2, CoreService.GetDistanceFromSwathStartForTraceNumber(100, coordinates), 9);
            Assert.Equal(2.2, CoreService.GetDistanceFromSwathStartForTraceNumber(110, coordinates), 9);
            Assert.Equal(3, CoreService.GetDistanceFromSwathStartForTraceNumber(500, coordinates), 9);
        }

        [Theory]
        [InlineData(UnitSystemEnum.Metric, 10, 10)]
        [InlineData(UnitSystemEnum.Imperial, 10, 3.048)]
        public void ConvertToMeterFromMeterOrFeet_TreatsNonMetricAsFeet(UnitSystemEnum unitSystem, double distance, double meters)
        {
            // 10 ft is 3.048 m at 0.3048 m per foot, and the reverse gives 10 back; Metric leaves
            // the value unchanged.
            Assert.Equal(meters, CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, distance), 6);
            Assert.Equal(distance, CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, meters), 6);
        }
    }
}
