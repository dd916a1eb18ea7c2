/*
 * Table-driven checks of small core rules: how ResultStatus classes error codes, how Logger's
 * static debug level gates logging, firmware number formatting, production line wire values in
 * both directions, MeasureEventArgs keeping its first outcome, WaitOneAsync completing or
 * cancelling, and ConcurrentList staying usable after a read past its end.
 */
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core;
using Xunit;

namespace Talon.Tests.Core
{
    public class CoreRulesTests
    {
        [Theory]
        [InlineData(-1, true, false, false)]
        [InlineData(0, true, false, false)]
        [InlineData(1, true, true, false)]
        [InlineData(99, true, true, false)]
        [InlineData(100, false, false, true)]
        public void ResultStatus_ClassesErrorCodes(int errorCode, bool isSuccess, bool isWarning, bool isError)
        {
            // Codes up to 0 are success only, 1 to 99 count as success and warning, and 100 is an
            // error only.
            var status = new ResultStatus(errorCode);

            Assert.Equal(new[] { isSuccess, isWarning, isError }, new[] { status.IsSuccess, status.IsWarning, status.IsError });
        }

        [Theory]
        [InlineData(DebugLoggingLevelsEnum.GpsData | DebugLoggingLevelsEnum.Ethernet, DebugLoggingLevelsEnum.Ethernet, true)]
        [InlineData(DebugLoggingLevelsEnum.GpsData, DebugLoggingLevelsEnum.Ethernet | DebugLoggingLevelsEnum.GpsData, true)]
        [InlineData(DebugLoggingLevelsEnum.GpsData, DebugLoggingLevelsEnum.Ethernet, false)]
        [InlineData(DebugLoggingLevelsEnum.None, DebugLoggingLevelsEnum.GpsData, false)]
        public void ShallLevelBeLogged_IsTrueWhenTheLevelSharesAFlagWithTheSetLevel(DebugLoggingLevelsEnum set, DebugLoggingLevelsEnum asked, bool expected)
        {
            // DebugLogLevel is static, so it is restored in finally; otherwise other tests would
            // see the changed level.
            DebugLoggingLevelsEnum before = Logger.DebugLogLevel;
            try
            {
                Logger.DebugLogLevel = set;
                // True when the set and asked levels share any flag: GpsData|Ethernet against
                // Ethernet is true, and None against GpsData is false.
                Assert.Equal(expected, Logger.ShallLevelBeLogged(asked));
            }
            finally
            {
                Logger.DebugLogLevel = before;
            }
        }

        [Theory]
        [InlineData(0x50102305u, "501.023(05)")]
        [InlineData(0x50102300u, "501.023")]
        [InlineData(0x0109F004u, "F004")]
        public void GetFirmwareVersionAsFormattedText_FormatsNewAndOldStructures(uint firmware, string expected)
        {
            Assert.Equal(expected, CoreService.GetFirmwareVersionAsFormattedText(firmware, Constants.StartFirmwareForNewStructure));
        }

        [Theory]
        [InlineData(ReceiverProductionLineEnum.Master, 101)]
        [InlineData(ReceiverProductionLineEnum.Slave, 100)]
        [InlineData(ReceiverProductionLineEnum.Other, 1)]
        public void ProductionLine_MapsToItsWireValueAndBack(ReceiverProductionLineEnum productionLine, int wireValue)
        {
            Assert.Equal(wireValue, ReceiverInfoProductionLine.GetProductionLineValue(productionLine));
            Assert.Equal(productionLine, ReceiverInfoProductionLine.GetProductionLineFromValue((uint)wireValue));
        }

        [Fact]
        public void MeasureEventArgs_ResultStateKeepsTheFirstOutcomeAfterNotSet()
        {
            var args = new MeasureEventArgs(MeasureStartAndStopStatesEnum.StartMeasure, SuccessEnum.NotSet);

            // Once out of NotSet, the first outcome sticks, so Error followed by Ok leaves Error.
            args.ResultState = SuccessEnum.Error;
            args.ResultState = SuccessEnum.Ok;

            Assert.Equal(SuccessEnum.Error, args.ResultState);
        }

        [Fact]
        public async Task WaitOneAsync_CompletesOnSignal_AndCancelsOnTimeout()
        {
            using (var signalled = new ManualResetEvent(true))
            using (var neverSet = new ManualResetEvent(false))
            {
                await signalled.WaitOneAsync(CancellationToken.None, 1000);
                // A 50 ms timeout on an event never set must end in a TaskCanceledException or a
                // subclass of it.
                await Assert.ThrowsAnyAsync<TaskCanceledException>(() => neverSet.WaitOneAsync(CancellationToken.None, 50));
            }
        }

        [Fact]
        public void ConcurrentList_StaysUsableAfterAReadPastItsEnd()
        {
            // A trace list read at an index another thread has just cleared away.
            var list = new ConcurrentList<int>();
            Assert.ThrowsAny<System.ArgumentOutOfRangeException>(() => list[0]);

            // If the failed read had kept the list's lock, this Add on another thread would block
            // and the 2 s wait would fail.
            Assert.True(Task.Run(() => list.Add(1)).Wait(2000), "a later Add waited for the lock forever");
            Assert.Equal(1, list[0]);
        }
    }
}
