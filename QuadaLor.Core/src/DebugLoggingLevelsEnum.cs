/*
 * Bit flags selecting debug log categories. Every value is a distinct power of two, so categories
 * combine with | and are tested with & or HasFlag, and None turns all off.
 */
using System;

namespace QuadaLor.Core
{
    [Flags]
    public enum DebugLoggingLevelsEnum
    {
        None = 0,
        SentPacketInformation = 1,
        ReceivedAnswerInformation = 2,
        CountDownEvents = 4,
        RadarDataViewEvents = 8,
        KeepAlve = 16,
        MapOperations = 32,
        ReceivedAnswerInformationAfterBroadcastLoggingActive = 64,
        GpsData = 128,
        UIevents = 256,
        SingleTraceViewEvents = 512,
        UbloxMessages = 1024,
        SerialData = 2048,
        TraceManager = 4096,
        WheelCalibrationChanges = 8192,
        Ethernet = 16384
    }
}
