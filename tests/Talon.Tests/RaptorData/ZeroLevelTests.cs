using System.Linq;
using System.Net;
using Prism.Events;
using QuadaLor.Core;
using RaptorData;
using Xunit;

namespace Talon.Tests.RaptorData
{
    /// <summary>
    /// Zero levels (time zero) that the trace dialog keeps per receiver.
    /// </summary>
    public class ZeroLevelTests
    {
        /// <summary>
        /// The trace dialog's Save keeps the receiver's zero levels; when the receivers are detected
        /// again, their channels are made anew and take them back.
        /// </summary>
        [Fact]
        public void KeptZeroLevels_AreAppliedToTheChannelsMadeAfterADetection()
        {
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            var receiver = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Loopback, 1365));
            receiver.InternalChannelSetting = 255;
            project.Receivers.Add(receiver);
            project.CreateOrUpdateChannelDataForReceivers(false);
            receiver.GetChannelData(1).ZeroLevel = 28;
            // As TraceDialog's Save and close stores them.
            project.ZeroLevelPerReceiver.StoreZeroLevelForReceiver(receiver.SerialNumber, receiver.GetChannelData().Select(o => o.ZeroLevel).ToArray());

            project.CreateOrUpdateChannelDataForReceivers(false);

            Assert.Equal(new ushort[] { 0, 28 }, receiver.GetChannelData().Select(o => o.ZeroLevel));
        }
    }
}
