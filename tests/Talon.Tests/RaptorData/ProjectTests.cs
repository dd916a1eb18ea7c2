/*
 * Runs the project model end to end on real files in a temporary folder. Projects are built
 * through a dependency-injection container and given one two-channel receiver. Traces and
 * positions are fed straight into the channel buffers, the measure is closed, and the project is
 * reopened or combined and checked through the files it wrote. The helpers build on each other:
 * NewProject makes the project and NewProjectWithOneReceiver sets its folder and receiver. The
 * measure helpers then run prepare, start, add traces, write, stop and close in that order. Other
 * tests drive ChannelData, CoordinateHelper, array verification and wheel-tick writing directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using QuadaLor.Core;
using RaptorData;
using Xunit;

namespace Talon.Tests.RaptorData
{
    /// <summary>
    /// A project made as the program's container makes it (ProjectInfo with a ProjectFileDataHandler),
    /// measured into, closed and opened again from its folder.
    /// </summary>
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder and tests never
        /// share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "RaptorDataTests_" + Guid.NewGuid().ToString("N"));

        public ProjectTests() => Directory.CreateDirectory(_root);

        /// <summary>
        /// The recursive delete removes every project, swath and combined file a test wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// The project as the program's container builds it (registrations of Program.cs).
        /// </summary>
        internal static ProjectInfo NewProject()
        {
            // The interfaces are registered as the program registers them, so the container fills
            // ProjectInfo's constructor dependencies. The cast holds because IProject is mapped to
            // ProjectInfo.
            var services = new ServiceCollection();
            services.AddSingleton<IProject, ProjectInfo>();
            services.AddSingleton<IProjectDataManager, ProjectFileDataHandler>();
            services.AddSingleton<ILogger, Logger2>();
            services.AddSingleton<IEventAggregator, EventAggregator>();
            return (ProjectInfo)services.BuildServiceProvider().GetRequiredService<IProject>();
        }

        /// <summary>
        /// The project (as the container builds it) in the directory, with 64 samples, the settings
        /// given, and one two-channel receiver (45 MHz) that is the master of its array; its channels made.
        /// </summary>
        internal static ProjectInfo NewProjectWithOneReceiver(string directory, Action<ProjectInfo> settings)
        {
            var project = NewProject();
            // The folder does not exist yet and is made by this call. With a missing parent the
            // same call fails instead.
            Assert.True(project.SetProjectDirectory(directory, true).IsSuccess);
            project.Samples = 64;
            // The caller's settings are applied after the sample count is set and before the
            // receiver is added.
            settings(project);
            var receiver = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Loopback, 1365));
            receiver.AntennaID = 45;
            receiver.SamplesToUse = project.Samples;
            receiver.InternalChannelSetting = 255;
            project.Receivers.Add(receiver);
            // The receiver is the only member of a single array and is that array's master, at
            // index 0 of Receivers.
            project.Receivers.ArrayInformation.Count = 1;
            project.Receivers.ArrayInformation[0].MasterReceiverIndex = 0;
            // Makes the channel buffers that GetChannelDataInternal(0) and (1) return later.
            project.CreateOrUpdateChannelDataForReceivers(false);
            return project;
        }

        /// <summary>
        /// Creates the project in the directory with one two-channel receiver whose GPS (on the
        /// master) stamps the traces, and measures swath 1: ten traces with a GPS position each, a
        /// marker at trace 5 and one map object.
        /// </summary>
        private static List<TraceData> MeasureOneSwath(string directory)
        {
            var project = NewProjectWithOneReceiver(directory, o =>
            {
                o.TriggerSourceType = TriggerSourceEnum.Time;
                o.TriggerIntervalTime = 0.1;
                o.PositioningSystem = PositioningSystemEnum.GPS;
            });
            // The channel configuration is built from the receiver just added, before the measure
            // is prepared.
            project.CreateChannelConfigFromConnectedReceivers();

            // On failure, the out error becomes the assertion message.
            Assert.True(project.PrepareForMeasure(100, false, false, false, out var error), error);
            project.MeasureStarted();
            // The GPS state is set directly on the status, before any position is received.
            project.ProjectStatus.InternalGpsState = InternalGpsStateEnum.Ok;
            // This is the elapsed time since the GPS epoch. Whole days divided by 7 give the week,
            // and the remaining time is the time within the week. For example, 16000 days gives
            // week 2285, with 5 days plus the time of day left over.
            var start = DateTime.UtcNow - new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);
            var traces = Enumerable.Range(1, 10).Select(n =>
            {
                // Trace n lies n times 100 ms after start, matching the 0.1 s time trigger.
                var time = start + TimeSpan.FromMilliseconds(n * 100);
                var trace = new TraceData(16, project.Samples) { TraceNumber = (uint)n, GpsTicksPerSecond = 1,
                    GpsWeekNumber = (ushort)(time.Days / 7), GpsWeekTimeInMilliseconds = (uint)(time - TimeSpan.FromDays(time.Days / 7 * 7)).TotalMilliseconds };
                // Trace n holds samples n·100 up to n·100+63, so trace 3 holds 300 to 363. Every
                // trace can then be told apart when read back.
                for (int i = 0; i < trace.Samples16.Length; i++)
                    trace.Samples16[i] = (short)(n * 100 + i);
                project.GetChannelDataInternal(0).AddTrace(trace);
                // Channel 1 gets its own TraceData built from channel 0's trace.
                project.GetChannelDataInternal(1).AddTrace(new TraceData(trace));
                // Each position moves 0.00001 degrees of latitude per trace at longitude 10, and
                // carries its trace number so it can be matched to a trace.
                project.ExternalPositionReceived(new PosData(new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc) + time, PositioningSystemEnum.GPS)
                    { Latitude = 59 + n * 0.00001, Longitude = 10, FixQuality = 4, TraceNumber = (uint)n });
                return trace;
            }).ToList();
            project.Receivers[0].SetStopPending(10, 10);
            // Each channel is written in its own call, chosen by the last argument, and each gets
            // its own TraceData objects.
            project.WriteData(0, traces, 0);
            project.WriteData(0, traces.Select(o => new TraceData(o)).ToList(), 1);
            // The marker at trace 5 is read back on reopening and located again in the combined
            // files.
            project.AddMarker(new MarkerInfo(5) { Type = 1 });
            Assert.True(project.AddMapObject(new MapObject("TREE", "Oak") { Positions = new List<Position3D> { new Position3D(0, 10, 59, 0) } }, out error), error);
            project.MeasureStopped();
            // The swath files that reopening and combining read are complete only after this close
            // succeeds.
            Assert.True(project.CloseMeasure(100, true).IsSuccess);
            // The traces added to channel 0 are returned so the samples read back can be compared
            // with them.
            return traces;
        }

        /// <summary>
        /// Creates a total-station project in the directory with setup 1 (points 1 and 2) and the
        /// second setup given, if any, and measures swath 1 from the last of them.
        /// </summary>
        private static ProjectInfo MeasureTotalStationSwath(string directory, TotalStationSetup second, Action<ProjectInfo> whileMeasuring)
        {
            var project = NewProjectWithOneReceiver(directory, o =>
            {
                o.TriggerSourceType = TriggerSourceEnum.Time;
                o.TriggerIntervalTime = 0.1;
                o.PositioningSystem = PositioningSystemEnum.TotalStation;
            });
            // Setup 1 holds reference points 1 and 2. A second setup, if given, is appended, and
            // both are written before measuring.
            project.TotalStationSetups = new TotalStationSetupList { TotalStationSetupFileTests.Setup(1, 2) };
            if (second != null)
                project.TotalStationSetups.Add(second);
            Assert.True(project.WriteTotalStationSetups(out var error), error);
            project.CreateChannelConfigFromConnectedReceivers();
            MeasureTotalStationSwath(project, whileMeasuring);
            return project;
        }

        /// <summary>
        /// Measures the project's next swath from its last setup: ten traces at X 101 to 110, Y 200,
        /// doing what is given while measuring.
        /// </summary>
        private static void MeasureTotalStationSwath(ProjectInfo project, Action<ProjectInfo> whileMeasuring)
        {
            Assert.True(project.PrepareForMeasure(100, false, false, false, out var error), error);
            project.MeasureStarted();
            // The stop is pending from the start, so each reading goes to the file at once.
            project.Receivers[0].SetStopPending(10, 10);
            var traces = Enumerable.Range(1, 10).Select(n =>
            {
                var trace = new TraceData(16, project.Samples) { TraceNumber = (uint)n };
                project.GetChannelDataInternal(0).AddTrace(trace);
                project.GetChannelDataInternal(1).AddTrace(new TraceData(trace));
                // Trace n gets the reading X 100+n, Y 200, so trace 5 lies at X 105, where the
                // combine tests look.
                project.ProjectStatus.CurrentTracePosition = n;
                project.ExternalPositionReceived(new PosData(DateTime.Now, PositioningSystemEnum.TotalStation) { Longitude = 100 + n, Latitude = 200 });
                return trace;
            }).ToList();
            project.WriteData(0, traces, 0);
            project.WriteData(0, traces.Select(o => new TraceData(o)).ToList(), 1);
            // The caller's action runs after the data is written but before the measure stops, so
            // its markers and map objects fall in this swath.
            whileMeasuring(project);
            project.MeasureStopped();
            Assert.True(project.CloseMeasure(100, true).IsSuccess);
        }

        [Fact]
        public void ProjectIsCreatedMeasuredClosedAndReadBack()
        {
            var directory = Path.Combine(_root, "Site");
            var traces = MeasureOneSwath(directory);

            var reopened = NewProject();
            var result = reopened.SetProjectDirectory(directory, true);
            Assert.True(result.IsSuccess, result.Error);
            // The project name is taken from the folder name.
            Assert.Equal("Site", reopened.Name);
            Assert.Equal(64, reopened.Samples);
            Assert.Equal(TriggerSourceEnum.Time, reopened.TriggerSourceType);
            Assert.Equal(0.1, reopened.TriggerIntervalTime, 3);
            Assert.Equal(PositioningSystemEnum.GPS, reopened.PositioningSystem);
            // Only swath 1 was measured, so it is the only swath listed.
            Assert.Equal(new[] { 1 }, reopened.GetSwaths(-1).Select(o => o.SwathNumber));
            Assert.Equal("Oak", reopened.MapObjects.TheList.Single().ObjectName);

            // Markers and trace data are checked only after the swath is opened.
            Assert.True(reopened.OpenSwath(1).IsSuccess);
            Assert.Equal(5u, reopened.Markers.Single().TraceNumber);
            var read = reopened.GetTraceData(0, 0, 9, out var error);
            Assert.True(error == null, error);
            // Traces are compared by their sample arrays, so every sample value must survive the
            // write and read.
            Assert.Equal(traces.Select(o => o.Samples16), read.Cast<TraceData>().Select(o => o.Samples16));
        }

        [Fact]
        public void TraceAheadOfTheExpectedNumberIsStoredAtItsNumber()
        {
            var channel = new ChannelData("A", 16, null, new Logger2(), 64, 1000);

            foreach (var n in new uint[] { 1, 2, 5 })
                channel.AddTrace(new TraceData(16, 64) { TraceNumber = n });

            // Trace 5 arrives right after trace 2, so the buffer still returns five consecutive
            // traces numbered 1 to 5, including 3 and 4, which were never added.
            Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, channel.GetTraces(1, 5, out _, 1).Select(o => o.TraceNumber));
        }

        [Fact]
        public void TracesOutsideTheBufferGiveAnErrorStatus()
        {
            var channel = new ChannelData("A", 16, null, new Logger2(), 64, 1000);
            channel.AddTrace(new TraceData(16, 64) { TraceNumber = 1 });

            // Only trace 1 is in the buffer, so asking for traces 5 to 6 yields an error status
            // rather than traces.
            Assert.True(channel.GetTraces(5u, 6u).IsError);
        }

        [Fact]
        public void FirstArrivalOfATraceNotReceivedIsNotFound()
        {
            var channel = new ChannelData("A", 16, null, new Logger2(), 64, 1000);

            // Trace 7 was never added, so the result is 0.
            Assert.Equal(0, channel.CalculateFirstArrivalPeak(100, 7));
        }

        [Fact]
        public void SwathIsCombinedWithItsGpsPositions()
        {
            var directory = Path.Combine(_root, "Site");
            MeasureOneSwath(directory);
            var project = NewProject();
            Assert.True(project.SetProjectDirectory(directory, true).IsSuccess);

            // The combine is awaited through .Result, and its output is swath 1 in UTM
            // coordinates.
            var result = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(1, CoordinateSystemEnum.UTM), null).Result;

            Assert.True(result.IsSuccess, result.Error);
            var positions = File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site_001_G01.pos"));
            Assert.Equal("UNITS:m", positions[0]);
            // The first line is the units header. The test only requires between two and ten of
            // the ten traces to have a position line.
            Assert.InRange(positions.Length - 1, 2, 10);
            // Traces from the first to the last positioned one, both channels, 64 samples of 2 bytes.
            var tracesCombined = int.Parse(positions.Last().Split('\t', ' ')[0]) - int.Parse(positions[1].Split('\t', ' ')[0]) + 1;
            // Example: with position lines from trace 2 to trace 10, the count is 9 traces, times
            // 2 channels, 64 samples and 2 bytes, giving 2304 bytes in the .ipr file.
            Assert.Equal(tracesCombined * 2 * 64 * 2, new FileInfo(Path.Combine(project.CombinedDirectory, "Site_001.ipr")).Length);
        }

        /// <summary>
        /// The GPS swath with its marker at trace 5, combined to local or UTM coordinates: the
        /// marker is written where the swath's position at trace 5 is.
        /// </summary>
        [Theory]
        [InlineData(CoordinateSystemEnum.CartesianCoordinates)]
        [InlineData(CoordinateSystemEnum.UTM)]
        public void GpsMarkerIsWrittenAtTheSwathPositionOfItsTrace(CoordinateSystemEnum outputSystem)
        {
            var directory = Path.Combine(_root, "Site");
            MeasureOneSwath(directory);
            var project = NewProject();
            Assert.True(project.SetProjectDirectory(directory, true).IsSuccess);

            var result = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(1, outputSystem), null).Result;

            Assert.True(result.IsSuccess, result.Error);
            // Position lines are separated by spaces: the trace number, then three coordinates.
            // The .pobj lines use tabs.
            var trace5 = File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site_001_G01.pos")).Single(o => o.StartsWith("5 ")).Split(' ');
            var objects = File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site.pobj"));
            // The marker's coordinates are on the line that follows its Marker header.
            var marker = objects[Array.IndexOf(objects, "Marker\tMarker") + 1].Split('\t');
            for (int i = 0; i < 3; i++)
                Assert.Equal(double.Parse(trace5[i + 1], CultureInfo.InvariantCulture), double.Parse(marker[i], CultureInfo.InvariantCulture), 5);
        }

        /// <summary>
        /// A total-station swath measured from the first setup, with a map object measured from it
        /// too, combined in the order Y X Z: the object's X and Y are swapped as the swath's are.
        /// </summary>
        [Fact]
        public void TotalStationMapObjectOfTheReferenceSetupIsSwappedAsTheSwathIs()
        {
            // The object at X 105, Y 201 is added while measuring from setup 1, the same setup as
            // the swath.
            var project = MeasureTotalStationSwath(Path.Combine(_root, "Site"), null,
                o => Assert.True(o.AddMapObject(new MapObject("TREE", "Oak") { Positions = { new Position3D(0, 105, 201, 0) } }, out var error), error));

            // OrderOfCoordinatesyxz writes Y before X in both the .pos file and the .pobj file.
            var result = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(1, CoordinateSystemEnum.CartesianCoordinates) { OrderOfCoordinatesyxz = true }, null).Result;

            Assert.True(result.IsSuccess, result.Error);
            // Trace 5 at X 105, Y 200 and the object at X 105, Y 201: both written Y first.
            Assert.Contains("5 200.000000 105.000000 0.000000", File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site_001_G01.pos")));
            // Index 3 of the .pobj file is the object's coordinate line.
            Assert.Equal("201\t105\t0", File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site.pobj"))[3]);
        }

        /// <summary>
        /// A total-station swath measured from the second setup (sharing points 1 and 2 with the
        /// first), with a marker at trace 5, combined in the order Y X Z: the marker is written
        /// where the swath's position at trace 5 is.
        /// </summary>
        [Fact]
        public void TotalStationMarkerOfTheSecondSetupIsWrittenAtTheSwathPositionOfItsTrace()
        {
            // The second setup is built by the same Setup(1, 2) call as the first, so the swath is
            // measured from it.
            var project = MeasureTotalStationSwath(Path.Combine(_root, "Site"), TotalStationSetupFileTests.Setup(1, 2), o => o.AddMarker(new MarkerInfo(5) { Type = 1 }));

            // Swath -1 combines all swaths.
            var result = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(-1, CoordinateSystemEnum.CartesianCoordinates) { OrderOfCoordinatesyxz = true }, null).Result;

            Assert.True(result.IsSuccess, result.Error);
            // Trace 5 was read at X 105, Y 200. With Y first, both its position and the marker
            // read 200, 105.
            Assert.Contains("5 200.000000 105.000000 0.000000", File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site_001_G02.pos")));
            Assert.Equal("200\t105\t0", File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site.pobj"))[3]);
        }

        /// <summary>
        /// The same swath, the second setup lying 5 m on in X, with a map object of that setup:
        /// combining the swath alone writes the object as combining all swaths does.
        /// </summary>
        [Fact]
        public void TotalStationSwathOfTheSecondSetupCombinedAloneIsCombinedAsWithAllSwaths()
        {
            // This setup's reference points 1 and 2 lie at X 15 and X 25.
            var second = new TotalStationSetup { new TotalStationReferencePoint { ID = 1, X = 15 }, new TotalStationReferencePoint { ID = 2, X = 25 } };
            var project = MeasureTotalStationSwath(Path.Combine(_root, "Site"), second,
                o => Assert.True(o.AddMapObject(new MapObject(1, "TREE", "Oak") { Positions = { new Position3D(0, 105, 201, 0) } }, out _)));

            // Each combine writes to its own folder, passed as the third argument, so that the two
            // .pobj files can be compared.
            var all = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(-1, CoordinateSystemEnum.CartesianCoordinates), null, Path.Combine(_root, "All")).Result;
            var alone = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(1, CoordinateSystemEnum.CartesianCoordinates), null, Path.Combine(_root, "Alone")).Result;

            Assert.True(all.IsSuccess && alone.IsSuccess, all.Error + alone.Error);
            // The object stays at 105, 201, and the two outputs must match line for line.
            Assert.Equal("105\t201\t0", File.ReadAllLines(Path.Combine(_root, "All", "Site.pobj"))[3]);
            Assert.Equal(File.ReadAllLines(Path.Combine(_root, "All", "Site.pobj")), File.ReadAllLines(Path.Combine(_root, "Alone", "Site.pobj")));
        }

        /// <summary>
        /// Swath 1 measured from the first setup, then swath 2 from a second setup lying 5 m on in
        /// X: combining all swaths moves swath 2 into the first setup.
        /// </summary>
        [Fact]
        public void TotalStationSwathOfALaterSetupIsMovedIntoTheFirstSetup()
        {
            var project = MeasureTotalStationSwath(Path.Combine(_root, "Site"), null, _ => { });
            // The second setup is added and written after swath 1 has closed, so swath 2 is the
            // only swath measured from it.
            project.TotalStationSetups.Add(new TotalStationSetup { new TotalStationReferencePoint { ID = 1, X = 15 }, new TotalStationReferencePoint { ID = 2, X = 25 } });
            Assert.True(project.WriteTotalStationSetups(out var error), error);
            MeasureTotalStationSwath(project, _ => { });

            var result = project.CreateCombinedDataAsync(new ProjectInfo.CombineDataInfo(-1, CoordinateSystemEnum.CartesianCoordinates), null).Result;

            Assert.True(result.IsSuccess, result.Error);
            // Trace 5 of swath 2 was read at X 105 and is written at X 100, moved 5 m back into
            // setup 1's frame.
            Assert.Contains("5 100.000000 200.000000 0.000000", File.ReadAllLines(Path.Combine(project.CombinedDirectory, "Site_002_G01.pos")));
        }

        [Fact]
        public void TotalStationReadingsBeforeTheFirstTraceMakeNoPositionOfTheSwath()
        {
            // Two readings before the first trace (trace number 0), then one at traces 10 and 20.
            var readings = new List<CoordinateTraceInfo>
            {
                new CoordinateTraceInfo(0), new CoordinateTraceInfo(0),
                new CoordinateTraceInfo(10) { LongitudeOrX = 10 },
                new CoordinateTraceInfo(20) { LongitudeOrX = 15 },
            };

            // The two readings at trace 0 are dropped, leaving only the readings at traces 10 and
            // 20.
            var result = CoordinateHelper.CalculatePositionAndTraceDataList(PositioningSystemEnum.TotalStation, readings, 0, 0, out var error);

            Assert.Null(error);
            Assert.Equal(new uint[] { 10, 20 }, result.CoordinateTraceList.Select(o => o.TraceNumber));
            // X goes from 10 to 15 over the 10 traces between them, so 5 / 10 = 0.5 per trace.
            Assert.Equal(0.5, result.AverageDistanceBetweenEachTrace, 9);
        }

        [Fact]
        public void TraceTimesSteppingBackAreMovedOnByWholeSeconds()
        {
            var directory = Path.Combine(_root, "Site");
            MeasureOneSwath(directory);
            var timeFile = Path.Combine(directory, "Site_001.time");
            // Times are written as hours:minutes:seconds:milliseconds, and trace 2 steps back 800
            // ms from trace 1.
            File.WriteAllLines(timeFile, new[] { "1\t2026-01-02\t10:00:01:900", "2\t2026-01-02\t10:00:01:100", "3\t2026-01-02\t10:00:02:000" });
            var project = NewProject();
            Assert.True(project.SetProjectDirectory(directory, true).IsSuccess);

            Assert.Equal(SuccessEnum.Ok, project.CheckAndFixTraceTimeData(1, out var message));

            Assert.Null(message);
            // Trace 2 at 01.100 is behind 01.900, so it moves on one second to 02.100. Trace 3 at
            // 02.000 is then behind 02.100 and moves on to 03.000. Trace 1 is unchanged.
            Assert.Equal(new[] { "1\t2026-01-02\t10:00:01:900", "2\t2026-01-02\t10:00:02:100", "3\t2026-01-02\t10:00:03:000" }, File.ReadAllLines(timeFile));
        }

        [Fact]
        public void TraceTimeTakenDuringAMeasureIsReportedAsWritten()
        {
            var project = NewProjectWithOneReceiver(Path.Combine(_root, "Site"), o => o.PositioningSystem = PositioningSystemEnum.GPS);
            var dataManager = new ProjectFileDataHandler(new Logger2());
            // The project is given its own data manager so the test can call that manager
            // directly.
            project.SetDataManager(dataManager);
            project.CreateChannelConfigFromConnectedReceivers();
            Assert.True(project.PrepareForMeasure(100, false, false, false, out var error), error);

            // A trace time written between PrepareForMeasure and CloseMeasure must be reported as
            // written.
            Assert.True(dataManager.WriteTraceNumberAndTime(1, DateTime.Now));
            project.CloseMeasure(100, true);
        }

        [Fact]
        public void UnreadableSettingsFileOrMissingSwathGivesAnError()
        {
            var directory = Path.Combine(_root, "Site");
            MeasureOneSwath(directory);
            var project = NewProject();
            Assert.True(project.SetProjectDirectory(directory, true).IsSuccess);

            // Only swath 1 exists, so opening swath 2 is an error.
            Assert.True(project.OpenSwath(2).IsError);

            // A version field that cannot be read makes any new project fail to open the folder,
            // with this message.
            File.WriteAllText(Path.Combine(directory, "Site.irp"), "VERSION:abc\r\n");
            var result = NewProject().SetProjectDirectory(directory, true);
            Assert.True(result.IsError);
            Assert.Contains("Could not interpret file version string in project file!", result.Error);
        }

        [Fact]
        public void ProjectFolderWhoseParentIsMissingIsNotCreated()
        {
            var directory = Path.Combine(_root, "Missing", "Site");

            var result = NewProject().SetProjectDirectory(directory, true);

            Assert.True(result.IsError);
            Assert.StartsWith("Parent directory", result.Error);
            // No folder is left behind when the call fails.
            Assert.False(Directory.Exists(directory));
        }

        [Fact]
        public void WheelTicksOfMoreThanOneBatchAreWrittenOneLineEach()
        {
            var directory = Path.Combine(_root, "Site");
            // Here the trigger is the wheel instead of time.
            var project = NewProjectWithOneReceiver(directory, o => o.TriggerSourceType = TriggerSourceEnum.Wheel);
            project.CreateChannelConfigFromConnectedReceivers();
            Assert.True(project.PrepareForMeasure(100, false, true, false, out var error), error);

            // The ticks go out 200 at a time, the rest when the swath is closed.
            for (uint n = 1; n <= 250; n++)
                project.WriteTraceAndWheelTicks(n, 10 * n);
            project.CloseMeasure(100, true);

            // Trace n has 10·n ticks, so the file holds 250 lines, from 1 with 10 up to 250 with
            // 2500; the last 50 are written on close.
            Assert.Equal(Enumerable.Range(1, 250).Select(n => $"{n}\t{10 * n}"), File.ReadAllLines(Path.Combine(directory, "TraceAndWheelTicks_001.twf")));
        }

        [Fact]
        public void VerifyArrayReportsALoneReceiverInArrayMode()
        {
            var project = NewProject();
            project.Receivers.Add(ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Loopback, 1365)));
            // There is one receiver and one array, so the array cannot be verified as a full
            // array.
            project.Receivers.ArrayInformation.Count = 1;
            var reported = new List<ArrayStatusEnum>();
            // The handler records every status raised for any array index.
            project.ArrayStatusChanged += (index, status) => reported.Add(status);

            var status = project.VerifyArray(ReceiverConfigurationModeEnum.Normal, null).Single();

            Assert.Equal(ArrayStatusEnum.OnlyOneReceiver, status.ArrayStatus);
            Assert.Equal("There is only one connected receiver.\n", status.StatusMessage);
            // The event is raised exactly once, with the same status that was returned.
            Assert.Equal(ArrayStatusEnum.OnlyOneReceiver, Assert.Single(reported));
        }

        [Fact]
        public void VerifyArrayChecksEachArrayOnItsOwn()
        {
            var project = NewProject();
            foreach (var array in new[] { 0, 1, 1 })
            {
                var receiver = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Loopback, 1365));
                receiver.ArrayIndex = array;
                receiver.HasSupportedFirmware = true;
                project.Receivers.Add(receiver);
            }
            // The first array has one receiver and the second array has two.
            project.Receivers.ArrayInformation.Count = 2;

            var statuses = project.VerifyArray(ReceiverConfigurationModeEnum.Normal, null).Select(o => o.ArrayStatus).ToArray();

            // The second array has two receivers; it fails on the number of arrays, not on the first array's lone receiver.
            Assert.Equal(new[] { ArrayStatusEnum.OnlyOneReceiver, ArrayStatusEnum.TooManyArraysDetected }, statuses);
        }

        [Fact]
        public void OneReceiverModeChecksEveryReceiver()
        {
            var project = NewProject();
            // The first receiver has the antenna ID the other tests use. The second has 0, which
            // fails the check with the wrong-antenna message.
            foreach (var antennaId in new uint[] { 45, 0 })
            {
                var receiver = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Loopback, 1365));
                receiver.AntennaID = antennaId;
                receiver.HasSupportedFirmware = true;
                project.Receivers.Add(receiver);
            }

            Assert.False(project.Receivers.VerifyRequiredSettingsInOneReceiverMode(null, out var message));
            Assert.Equal(MessageStringResource.WrongAntennaID_Text, message);
        }
    }
}
