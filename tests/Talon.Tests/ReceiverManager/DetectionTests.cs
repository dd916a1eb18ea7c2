using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Talon.Tests.ReceiverManagerTests
{
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::RaptorData;
    using global::ReceiverManager;

    /// <summary>
    /// The receiver manager finds the receivers of the radar array stand-in (stubs/RadarArray) over
    /// loopback, as it finds a real array.
    /// </summary>
    [Collection("Loopback receivers")]
    public class DetectionTests : IDisposable
    {
        private readonly int Port = FreePort();
        private readonly Process _array;
        private readonly ManualResetEventSlim _arrayListening = new ManualResetEventSlim();
        private readonly EventAggregator _events = new EventAggregator();
        private readonly ProjectInfo _project;
        private readonly Ethernet _ethernet;
        private readonly global::ReceiverManager.ReceiverManager _manager;

        public DetectionTests()
        {
            _array = StartRadarArray(Port, line => { if (line.Contains("listening for broadcasts")) _arrayListening.Set(); });

            ILogger logger = new Logger2();
            _project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            _ethernet = new Ethernet(logger) { Port = Port };
            _manager = new global::ReceiverManager.ReceiverManager(_ethernet, _project, null, _events, null, new ProjectSettingsForTests(), logger);
        }

        /// <summary>
        /// A UDP port free on loopback now, so test runs side by side do not share one.
        /// </summary>
        internal static int FreePort()
        {
            using (var socket = new System.Net.Sockets.UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// Starts the RadarArray stand-in (receivers 300, 301 and 302 at 127.10.x.y, or serials) on the port
        /// until its standard input closes, hands each line it logs to onLine, and points the program's
        /// addresses at loopback as start.sh does.
        /// </summary>
        internal static Process StartRadarArray(int port, Action<string> onLine, string serials = "300,301,302")
        {
            var exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DetectionTests).Assembly.Location), "../../../../../stubs/RadarArray/bin/Debug/net48/RadarArray.exe"));
            var onMono = Type.GetType("Mono.Runtime") != null;
            var arguments = $"--serials {serials} --bind-prefix 127.10 --broadcast 127.255.255.255 --port {port} --stdin";
            var array = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? $"\"{exe}\" " : "") + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            array.OutputDataReceived += (sender, e) => { if (e.Data != null) onLine(e.Data); };
            array.BeginOutputReadLine();
            NetworkAddressSettings.RequiredIpAddressForRaptor = "127.0.0.1";
            NetworkAddressSettings.ReceiverIpPrefix = "127.10";
            NetworkAddressSettings.BroadcastIpAddress = "127.255.255.255";
            return array;
        }

        public void Dispose()
        {
            _manager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
            _manager.CloseAsync().Wait(2000);
            _ethernet.StopServer();
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        /// <summary>
        /// Starts the scan and waits until it has ended.
        /// </summary>
        private void Detect()
        {
            var scanDone = new ManualResetEventSlim();
            _manager.ScanningStateChangedEvent += (sender, state) =>
            {
                if (state == StateForScanningEnum.None)
                    scanDone.Set();
            };
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");

            var start = _manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false);

            Assert.True(start.IsSuccess, start.Error);
            Assert.True(scanDone.Wait(30000), "scan did not end");
        }

        [Fact]
        public void ReceiversOfTheArrayAreDetectedInOrder()
        {
            Detect();

            // Left to right as the stand-in chains them: 300, 301, 302; the left one is the master.
            var receivers = _manager.ReceiverList.ToDictionary(o => o.IpEndPoint.Address.ToString());
            Assert.Equal(new[] { "127.10.1.44", "127.10.1.45", "127.10.1.46" }, receivers.Keys.OrderBy(o => o));
            Assert.Equal(ReceiverRoleEnum.Left, receivers["127.10.1.44"].ReceiverRole);
            Assert.Equal(ReceiverRoleEnum.Centre, receivers["127.10.1.45"].ReceiverRole);
            Assert.Equal(ReceiverRoleEnum.Right, receivers["127.10.1.46"].ReceiverRole);
            Assert.Same(receivers["127.10.1.44"], receivers["127.10.1.45"].ConnectionToLeft);
            Assert.Equal(ReceiverProductionLineEnum.Master, receivers["127.10.1.44"].ReceiverProductionLine);
        }

        [Fact]
        public void DetectionErrorIsReportedForAnArrayThatPassesItsChecks()
        {
            Detect();
            _project.ReceiverList.DetectionError = "Timeout when ending autodetection!";

            var status = _project.VerifyArray(ReceiverConfigurationModeEnum.Normal, _manager).Single();

            Assert.Equal(ArrayStatusEnum.OtherError, status.ArrayStatus);
            Assert.Equal("Timeout when ending autodetection!\n", status.StatusMessage);
        }

        [Fact]
        public void EndOfOrderDetectionThatCouldNotBeSentToAReceiverFailsNamingIt()
        {
            Detect();
            // The link is on loopback: sending to a receiver at 10.10.1.47 fails at once.
            _project.ReceiverList.Insert(1, ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("10.10.1.47"), Port)));

            var result = (ResultStatus)typeof(global::ReceiverManager.ReceiverManager).GetMethod("EndOrderDetectionForReceivers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_manager, null);

            // The error names the receiver the command could not be sent to.
            Assert.True(result.IsError);
            Assert.Contains("10.10.1.47", result.Error);
        }

        [Fact]
        public void DetectionSwitchesTheMastersAutoStacksOnAgain()
        {
            Detect();
            _manager.PerformCommandWithParameters(_project.GetMasterReceiver(0), CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, new uint[] { 0 });

            Detect();

            Assert.Equal(1u, ((uint[])_manager.PerformCommand(_project.GetMasterReceiver(0), CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS).ReturnValue)[0]);
        }

        [Fact]
        public void KeepAliveOfTheMasterGivesItsBatteryLevelWithATotalStation()
        {
            _project.PositioningSystem = PositioningSystemEnum.TotalStation;
            Detect();
            var master = _project.GetMasterReceiver(0);

            _manager.SetKeepAliveMode(true);
            for (int i = 0; i < 50 && master.Status.BatteryLevel == 0; i++)
                Thread.Sleep(100);

            Assert.NotEqual(0u, master.Status.BatteryLevel);
        }

        /// <summary>
        /// The external GPS baud rate the master receiver holds, read from it as a scan reads it.
        /// </summary>
        private uint BaudRateOfMaster() =>
            ((uint[])_manager.PerformCommand(_project.GetMasterReceiver(0), CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE).ReturnValue)[0];

        [Fact]
        public void GpsThroughTheMasterGetsTheProjectsBaudRateAndOneOnThePcSerialPortSwitchesItOff()
        {
            // Built before the receivers are found, as the program builds it at start.
            new PositioningSystemService(new Logger2(), _project, _events, new ProjectSettingsForTests());
            var rate = (uint)CoreService.SerialPortSettingsForExternalAppliance.BaudRate;
            _project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
            _project.PositioningSystem = PositioningSystemEnum.GPS;
            // Connect leaves the master at the baud rate of the GPS plugged into it.
            Detect();
            Assert.Equal(rate, BaudRateOfMaster());

            // The connection method alone, as the project settings change it: through the PC's serial port the
            // master's port is switched off, back through the master it has the rate again.
            _project.GpsConnectionMethod = GpsConnectionMethodEnum.PcSerialPort;
            Assert.Equal(0u, BaudRateOfMaster());
            _project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
            Assert.Equal(rate, BaudRateOfMaster());
        }

        [Fact]
        public void ConnectSwitchesOffTheGpsPortOfASlaveThatStillHasARate()
        {
            _project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
            _project.PositioningSystem = PositioningSystemEnum.GPS;
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            // Receiver 301, a slave, still at the rate of a GPS it once carried.
            var slave = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("127.10.1.45"), Port));
            slave.HasSupportedFirmware = true; // as a scan finds it
            _manager.PerformCommandWithParameters(slave, CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, new uint[] { 4800 });

            // Only the master takes the GPS's rate.
            Detect();
            Assert.Equal(0u, ((uint[])_manager.PerformCommand(slave, CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE).ReturnValue)[0]);
        }

        [Fact]
        public void SamplesTheReceiverRefusesFailTheCommandAndTheNextCommandReadsItsOwnAnswer()
        {
            Detect();
            var receiver = _manager.ReceiverList.First();

            // Beyond the receiver's range: it answers with an error status and no parameters.
            var refused = _manager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, new uint[] { 20000 });
            Assert.True(refused.IsError);
            // The accepted value is echoed in the next answer, which the command reads as its own.
            var accepted = _manager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, new uint[] { 768 });
            Assert.True(accepted.IsSuccess, accepted.Error);
            Assert.Equal(768, receiver.SamplesToUse);
        }

        [Fact]
        public void SamplesThatCouldNotBeSetOnAnEarlierReceiverFailTheProjectSettings()
        {
            Detect();
            // Sending to a receiver at 10.10.1.47 fails; the receivers after it already have the project's samples.
            _project.ReceiverList.Insert(1, ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("10.10.1.47"), Port)));

            var assigned = (bool)typeof(global::ReceiverManager.ReceiverManager).GetMethod("CheckAndAssignProjectSettingsToReceivers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_manager, new object[] { null });

            Assert.False(assigned);
        }

        [Fact]
        public async Task TracesOfAMeasureAreJoinedFromTheirFramesAndWrittenToTheSwath()
        {
            var directory = Path.Combine(Path.GetTempPath(), "ReceiverManagerTests_" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(_project.SetProjectDirectory(directory, true).IsSuccess);
                _project.Samples = 1024; // two frames per trace at 16 bits
                _project.TriggerSourceType = TriggerSourceEnum.Time;
                _project.TriggerIntervalTime = 0.05;
                _project.PositioningSystem = PositioningSystemEnum.GPS; // the swath gets a trace and time file
                _manager.SetMeasureSettingsToUse(5, 1, 100);
                Detect();
                // The receivers now use the project's sample count; the channels follow it.
                Assert.All(_manager.ReceiverList, o => Assert.Equal(1024, o.SamplesToUse));
                _project.CreateOrUpdateChannelDataForReceivers(false);
                _project.CreateChannelConfigFromConnectedReceivers();

                var started = await _manager.StartMeasureAsync(issue => true, null, true);
                Assert.True(started.ResultState == SuccessEnum.Ok, started.Error);
                var channel = _project.GetChannelDataInternal(0);
                for (int i = 0; i < 100 && channel.LastTracesNumber < 5; i++)
                    Thread.Sleep(100);
                var trace = (TraceData)channel.LastReceivedTrace;
                var stopped = await _manager.StopMeasureAsync(false);

                Assert.True(channel.LastTracesNumber >= 5, $"{channel.LastTracesNumber} traces");
                Assert.Equal(1024, trace.NumberOfSamples);
                Assert.Equal(MeasureStartAndStopStatesEnum.MeasureStopped, stopped.StartStopState);
                Assert.Equal(0, channel.MissedTracesOccationsCount);
                // Signed once as they came: after the reflections only the receiver's noise, near zero.
                Assert.All(trace.Samples16.Skip(900), o => Assert.InRange(o, (short)-1000, (short)1000));
                // The swath's files hold the traces; read back as the program opens a swath.
                var swath = _project.ProjectStatus.Swath;
                var traces = channel.LastTracesNumber;
                var files = Path.Combine(directory, $"{Path.GetFileName(directory)}_{swath:000}");
                Assert.Equal(traces * 1024 * 2, new FileInfo(files + "_A01.iprb").Length);
                // The header carries the time the measure was stopped.
                Assert.Matches(@"^STOP TIME:\d\d:\d\d:\d\d$", File.ReadAllLines(files + "_A01.iprh").Single(o => o.StartsWith("STOP TIME:")));
                Assert.Equal(traces, File.ReadAllLines(files + ".time").Length);
                Assert.True(_project.OpenSwath(swath).IsSuccess);
                Assert.Equal(traces, _project.GetChannelData(0).LastTracesNumber);
                var read = _project.GetTraceData(0, (int)trace.TraceNumber - 1, (int)trace.TraceNumber - 1, out var error);
                Assert.True(error == null, error);
                Assert.Equal(trace.Samples16, ((TraceData)read.Single()).Samples16);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
