/*
 * Command identifiers. Negative values mark cases with no command. The large hexadecimal values
 * sit at the top of the 16-bit range, just below Broadcast (65535).
 */
namespace QuadaLor.Core
{
    public enum CommandEnum
    {
        /// <summary>
        /// Being negative, these can never equal any 16-bit command code.
        /// </summary>
        NoCommand_ReferenceLines = -1,
        NoCommand_FetchOrPushDataToReceiver = -2,
        Broadcast = ushort.MaxValue,
        GetVersion = 61,
        PC_WORK = 0xFFFE,
        DoTrig = 15,
        Save = 124,
        GetClockChipPhase = 33,
        ResetTimeCounter = 10,
        ResetWheelPosition = 9,
        SetClockChipOffset = 34,
        SetClockChipPhase = 30,
        SetClockChipStep = 35,
        UpdateBinary = 39,

        Test_GetTestMode = 0xFF10, // 65296,
        Test_SetTestMode = 0xFF20, // 65312,

        Test_Reset = 0xFF21,
        Test_StopMeasure = 0xFF22,
        Test_SendNmea = 0xFF23,
        Test_InitArraySizeAndPos = 0xFF24,

    }
}
