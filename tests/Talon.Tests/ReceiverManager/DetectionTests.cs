using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Prism.Events;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using RaptorData;
using ReceiverManager;
using Xunit;

namespace Talon.Tests.ReceiverManagerTests
{
    /// <summary>
    /// The receiver manager finds the receivers of the radar array stand-in (stubs/RadarArray) over
    /// loopback, as it finds a real array.
    /// </summary>
    [Collection("Loopback receivers")]
    public class DetectionTests : IDisposable
    {
        private const int Port = 21366;
        private readonly Process _array;
        private readonly ProjectInfo _project;
        private readonly Ethernet _ethernet;
        private readonly global::ReceiverManager.ReceiverManager _manager;

        public DetectionTests()
        {
            var exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DetectionTests).Assembly.Location), "../../../../../stubs/RadarArray/bin/Debug/net48/RadarArray.exe"));
            var onMono = Type.GetType("Mono.Runtime") != null;
            var arguments = $"--serials 300,301 --bind-prefix 127.10 --broadcast 127.255.255.255 --port {Port} --stdin";
            _array = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? $"\"{exe}\" " : "") + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            _array.BeginOutputReadLine();

            NetworkAddressSettings.RequiredIpAddressForRaptor = "127.0.0.1";
            NetworkAddressSettings.ReceiverIpPrefix = "127.10";
            NetworkAddressSettings.BroadcastIpAddress = "127.255.255.255";
            ILogger logger = new Logger2();
            _project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            _ethernet = new Ethernet(logger) { Port = Port };
            _manager = new global::ReceiverManager.ReceiverManager(_ethernet, _project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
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

        [Fact]
        public void ReceiversOfTheArrayAreDetectedInOrder()
        {
            var scanDone = new ManualResetEventSlim();
            _manager.ScanningStateChangedEvent += (sender, state) =>
            {
                if (state == StateForScanningEnum.None)
                    scanDone.Set();
            };
            Thread.Sleep(500); // the stand-in binds its sockets

            var start = _manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false);

            Assert.True(start.IsSuccess, start.Error);
            Assert.True(scanDone.Wait(30000), "scan did not end");
            var receivers = _manager.ReceiverList;
            Assert.Equal(new[] { "127.10.1.44", "127.10.1.45" }, receivers.Select(o => o.IpEndPoint.Address.ToString()).OrderBy(o => o));
            Assert.Equal(ReceiverProductionLineEnum.Master, receivers.Single(o => o.IpEndPoint.Address.ToString() == "127.10.1.44").ReceiverProductionLine);
        }
    }
}
