/*
 * Feeds NMEA GGA sentences and total station 37/38/39 lines into the static GpsManager and
 * TotalStationManager parsers, then checks the positions, failure reasons, satellite counts and
 * receive timestamps they yield. GGA text is parsed whole, relayed in pieces, or counted for
 * satellites. Total station input builds one position over three lines that must come in order.
 * The last two tests build a ProjectInfo with a PositioningSystemService and check that input
 * reaches ProjectStatus and that a status is published. Both managers keep static state, so the
 * tests share a collection and xUnit runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xunit;
using GpsManager = ReceiverManager.GpsManager;
using TotalStationManager = ReceiverManager.TotalStationManager;

namespace Talon.Tests.ReceiverManagerTests
{
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Core.NET.Events;
    using global::RaptorData;
    using global::ReceiverManager;

    /// <summary>
    /// GPS (NMEA GGA) and total station (37/38/39 lines) input as the positioning service hands it
    /// to the project.
    /// </summary>
    [Collection("Static position managers")]
    public class PositionInputTests
    {
        /// <summary>
        /// A GGA sentence shared by most tests. "4807.038,N" is 48 degrees 7.038 minutes, about
        /// 48.1173, and "01131.000,E" is about 11.5167. It also carries fix quality 1, 8 satellites
        /// and an altitude of 545.4. Other cases change one field or the checksum of this text.
        /// </summary>
        private const string Gga = "$GPGGA,123519.00,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*69";

        [Fact]
        public void GgaSentenceGivesPositionAndCountsAsReceived()
        {
            // Taken before parsing, so the timestamp check below passes only if parsing stamped a
            // time at or after this moment.
            var before = DateTime.Now;
            // False marks the sentence as external; on success the reason comes back null.
            var pos = GpsManager.InterpretNmeaString(Gga, false, out var reason);

            Assert.Null(reason);
            // Compared to six digits because degrees plus minutes over 60 is not exact in binary.
            Assert.Equal(48 + 7.038 / 60, pos.Latitude, 6);
            Assert.Equal(11 + 31.0 / 60, pos.Longitude, 6);
            Assert.Equal(1, pos.FixQuality);
            Assert.Equal(8, pos.Satellites);
            Assert.Equal(545.4, pos.Altitude, 6);
            Assert.Equal(PositioningSystemEnum.GPS, pos.PositioningSystem);
            Assert.True(GpsManager.LastExternalReceivedTime >= before);
        }

        [Fact]
        public void InternalGpsSentenceGivesDegreesAndCountsAsInternal()
        {
            // As the positioning status form's internal GPS panel passes it.
            var before = DateTime.Now;
            // True sends the timestamp to LastInternalReceivedTime instead of the external one.
            var pos = GpsManager.InterpretNmeaString(Gga, true, out _);

            Assert.Equal(11 + 31.0 / 60, pos.Longitude, 6);
            Assert.True(GpsManager.LastInternalReceivedTime >= before);
        }

        [Fact]
        public void SouthAndWestGiveNegativeCoordinates()
        {
            // A GN talker is accepted too. S and W make both coordinates negative, and fix quality
            // 4 passes through.
            var pos = GpsManager.InterpretNmeaString("$GNGGA,123519.00,4807.038,S,01131.000,W,4,12,0.9,545.4,M,46.9,M,,*76", false, out _);

            Assert.True(pos.Latitude < 0 && pos.Longitude < 0);
            Assert.Equal(4, pos.FixQuality);
        }

        /// <summary>
        /// Each case breaks one rule in the shared sentence. The parser must return null and give a
        /// non-empty reason rather than throw.
        /// </summary>
        [Theory]
        [InlineData("$GPGGA,123519.00,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*68")] // wrong checksum
        [InlineData("$GPGGA,123519.00,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*6")]  // one checksum digit
        [InlineData("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W*6A")]  // not GGA
        [InlineData("$GPGGA,123519.00,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M*69")]    // 14 fields
        [InlineData("$GPGGA,123519.00,0000.000,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*69")]  // latitude 0
        public void SentencesBreakingARuleGiveNoPosition(string nmea)
        {
            Assert.Null(GpsManager.InterpretNmeaString(nmea, false, out var reason));
            Assert.False(string.IsNullOrEmpty(reason));
        }

        [Fact]
        public void SatelliteCountOfInternalGps()
        {
            // A readable sentence gives its satellite count, here 8, as the result's value.
            Assert.Equal(8, GpsManager.GetNumberOfSatellitesFromNmea(Gga, true).ReturnValue);

            // An unreadable count field gives a warning with 0, while the wrong checksum below
            // gives a warning with -1, so callers can tell the two cases apart.
            var unreadable = GpsManager.GetNumberOfSatellitesFromNmea("$GPGGA,123519.00,4807.038,N,01131.000,E,1,xx,0.9,545.4,M,46.9,M,,*61", true);
            Assert.True(unreadable.IsWarning);
            Assert.Equal(0, unreadable.ReturnValue);

            var invalid = GpsManager.GetNumberOfSatellitesFromNmea(Gga.Replace("*69", "*00"), true);
            Assert.True(invalid.IsWarning);
            Assert.Equal(-1, invalid.ReturnValue);
        }

        [Fact]
        public void SentenceRelayedInPiecesByTheMasterIsJoined()
        {
            // The handler is kept in a variable so the same delegate can be removed in finally.
            // Otherwise the static event would keep it and collect positions from later tests.
            var received = new List<IPosData>();
            Action<IPosData> listener = received.Add;
            GpsManager.GpsDataReceivedEvent += listener;
            try
            {
                // The first 30 characters with no line end must be held back, so no position is
                // raised yet.
                GpsManager.AddReceivedStringAndInterpret(Gga.Substring(0, 30));
                Assert.Empty(received);
                // The rest plus CR LF completes the sentence, which must then give exactly one
                // position.
                GpsManager.AddReceivedStringAndInterpret(Gga.Substring(30) + "\r\n");
            }
            finally
            {
                GpsManager.GpsDataReceivedEvent -= listener;
            }

            Assert.Equal(8, Assert.Single(received).Satellites);
        }

        private static IPosData Line(string line) => Line(line, out _);

        /// <summary>
        /// Every total station line here is read in the Leica pseudo-NMEA format.
        /// </summary>
        private static IPosData Line(string line, out string error) =>
            TotalStationManager.InterpretPositionString(TotalStationOutputFormatEnum.LeicaPseudoNmea, line, out error);

        [Fact]
        public void TotalStationLines37To39GiveOnePosition()
        {
            Assert.Null(Line("37 6543210.123"));
            Assert.Null(Line("38 1234567.890"));
            var pos = Line("39 12.345", out var error);

            Assert.Null(error);
            Assert.Equal(6543210.123, pos.Latitude, 6);  // Y
            Assert.Equal(1234567.890, pos.Longitude, 6); // X
            Assert.Equal(12.345, pos.Altitude, 6);       // Z
            Assert.Equal(PositioningSystemEnum.TotalStation, pos.PositioningSystem);
            Assert.True(TotalStationManager.HasValidPositionBeenReceived);
            Assert.NotEqual(TotalStationManager.ReceivedDataStatusEnum.Unknown, TotalStationManager.Status);

            // The next position is a new object; the one handed out stays as it was.
            Line("37 1.0");
            Line("38 2.0");
            // Each completed sequence gives a fresh object, so an earlier position is not changed
            // afterwards.
            Assert.NotSame(pos, Line("39 3.0"));
            Assert.Equal(6543210.123, pos.Latitude, 6);
        }

        [Fact]
        public void TotalStationLineOutOfOrderRestartsThePosition()
        {
            Line("37 100.0");
            // 39 where 38 is expected: the sequence starts again at 37.
            Assert.Null(Line("39 300.0"));
            Assert.Null(Line("38 200.0"));

            Line("37 1.5");
            Line("38 2.5");
            Assert.Equal(1.5, Line("39 3.5").Latitude, 6);

            // "37 1" has fewer than six characters, so it is rejected with an error.
            Line("37 1", out var error);
            Assert.NotNull(error); // shorter than six characters
        }

        [Fact]
        public void TotalStationValueThatIsNoNumberGivesNoPosition()
        {
            Line("37 1.0");
            Line("38 2.0");
            // A non-numeric 39 value gives no position, and the next 37 starts a new, valid
            // sequence.
            Assert.Null(Line("39 ----"));

            Line("37 4.0");
            Line("38 5.0");
            Assert.Equal(6.0, Line("39 6.0").Altitude, 6);
        }

        [Fact]
        public void GpsAndTotalStationInputReachTheProjectThroughThePositioningService()
        {
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            // GPS through the master receiver, so GGA relayed by the master becomes the project's
            // last GPS position.
            project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
            project.PositioningSystem = PositioningSystemEnum.GPS;
            // The service is not kept; the checks rely only on what its constructor connects.
            new PositioningSystemService(logger, project, new EventAggregator(), new ProjectSettingsForTests());

            // As the master receiver relays it.
            GpsManager.AddReceivedStringAndInterpret(Gga + "\r\n");
            Assert.Equal(8, project.ProjectStatus.LastReceivedGpsPosition.Satellites);

            project.PositioningSystem = PositioningSystemEnum.TotalStation;
            Line("37 1.0");
            Line("38 2.0");
            TotalStationManager.RaiseTotalStationDataReceivedEvent(Line("39 3.0"));
            // Longitude holds the 38 value, 2.0.
            Assert.Equal(2.0, project.ProjectStatus.LastReceivedTotalStationPosition.Longitude, 6);
        }

        [Fact]
        public void ServiceStartedOnAProjectWithReceiversPublishesItsStatus()
        {
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
            project.PositioningSystem = PositioningSystemEnum.GPS;
            project.Receivers.Add(ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("127.10.1.44"), 1365)));
            var events = new EventAggregator();
            var published = new List<PositioningSystemStatusEnum>();
            // Subscribing before the service is built captures any status it publishes while being
            // constructed.
            events.GetEvent<PositioningStatusChangedEvent>().Subscribe(o => published.Add(o.Status));

            var service = new PositioningSystemService(logger, project, events, new ProjectSettingsForTests());

            // No position has come yet from the GPS through the master.
            Assert.Equal(PositioningSystemStatusEnum.Failed, service.Status);
            // The Failed status reaches subscribers as an event, not just through the service's
            // property.
            Assert.Equal(PositioningSystemStatusEnum.Failed, published.Last());
        }
    }
}
