using NLog;

namespace QuadaLor.Core
{
    /// <summary>
    /// Values are explicit and not contiguous, so they must stay fixed; codes 256 and up do not fit
    /// in a byte.
    /// </summary>
    public enum StatusMessageEnum
    {
        Aborted = 509,              //Scan aborted by user (external process)

        Ok = 0,                     //Successful command execution w/o error
        Error = 1,                  //Unsuccessful command execution w/ error
        InvalidValue = 6,           //Unsuccessful command execution w/ error as result of invalid entry parameter
        ArrayDetectionError = 70,   //Successful command execution but more or less than one
                                    //array of receivers has been identified by the FPGA

        #region Error codes for Udp
        WrongChecksum = 3,
        /// <summary>
        /// UDP transfer codes sit in the 256 to 511 range, apart from the small command codes.
        /// </summary>
        WrongPacketNumber = 256,
        PacketMissing = 257,
        NotAcknowledged = 258,
        TrigTraceTimeout = 259, //Error occured during collection of trig trace on client side
        Other = 511,
        Timeout = 510,
        Busy = 12,                  //Receiver busy (MESSAGE_STATUS_ERROR_BUSY)
        FailedToGetMutex = 260,
        SelectedMessageHandlerDoesNotExist = 261,
        LostConnectionToDevice = 262,
        #endregion Error codes for Udp
    }    
}
