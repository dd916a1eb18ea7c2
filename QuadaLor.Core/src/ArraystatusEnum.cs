/*
 * Status codes for an array check, pinned to explicit numbers so stored or compared values do not
 * shift when members move. Following the file's own section comments, 0 means no problem, 1 is the
 * single warning and 2 and above are errors.
 */
namespace QuadaLor.Core
{
    public enum ArrayStatusEnum
    {
        //NoError
        AllOk = 0,

        // Warning
        ArrayReceiversDetectedForSingleMode = 1,

        // Error
        NoConnectedReceivers = 2,
        NoReceivers = 3,
        OnlyOneReceiver = 4,
        NoMasterReceiver = 5,
        MinimumRequiredFirmwareNotFulfilled = 6,
        MismatchAntennaTypes = 7,
        MoreThanOneMasterReceiver = 8,
        NonArrayReceiversDetected = 9,
        SamplesMismatch = 10,
        ConnectionLeftRightBroken = 11,
        WarningsExist = 12,
        DisconnectedReceivers = 13,
        WrongAntennaId = 14,
        FpgaClockFailure = 15,
        OtherFailure = 16,
        TooManyReceiversInSingleMode = 17,
        UnrecognizedAntennaId = 18,
        TooManyArraysDetected = 19,
        ProtocolStructureVersionMismatch = 20,
        SystemVoltageIssue = 21,
        OtherError = 22,

    }
}
