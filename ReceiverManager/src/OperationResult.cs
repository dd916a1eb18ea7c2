/*
 * Extends the shared result status with helpers that set an error code and build its message
 * through ErrorCodeInterpretator. The constructor and SetError both use the interpreter overload
 * that reads the code and extra data back from this instance, so the data must be stored before
 * the message is built. SetErrorCode maps a status enum onto these error codes, building
 * placeholder data arrays shaped to pass the interpreter's length checks.
 */
using QuadaLor.Core;

namespace ReceiverManager
{
    /// <summary>
    /// Class that describes the result of a receiver manager operation.
    /// </summary>
    internal class OperationResult : ResultStatus
    {
        /// <summary>
        /// Constructor for operation result
        /// </summary>
        /// <param name="error">Error string</param>
        public OperationResult(ErrorCodes errorCode = ErrorCodes.None, string error = null) : base((int)errorCode, error, StatusMessageEnum.Ok)
        {
            // A message is only generated when the caller supplied none and the base reports an
            // error state.
            if (string.IsNullOrEmpty(error)
                && IsError)
            {
                //Replace the error code if it not is set.
                ErrorCode = (int)errorCode;
                var errorMessage = ErrorCodeInterpretator.GetErrorMessage(this);
                SetError((int)errorCode, errorMessage);
            }
        }
        /// <summary>
        /// Function for setting the error code of the current result.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="additionalData">Additional data</param>
        public void SetError(ErrorCodes errorCode, params object[] additionalData)
        {
            // Order matters: the code and AdditionalInfo must be in place before
            // GetErrorMessage(this) reads them back, and the empty message is replaced at the end.
            SetError((int)errorCode, "");
            AdditionalInfo = additionalData;
            var errorMessage = ErrorCodeInterpretator.GetErrorMessage(this);
            Error = errorMessage;
        }
        /// <summary>
        /// Function for setting the error code of the current result.
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="additionalData">Additional data</param>
        public void SetErrorCode(StatusMessageEnum statusMessage, params object[] additionalData)
        {
            switch (statusMessage)
            {
                case StatusMessageEnum.Ok:
                    break;
                case StatusMessageEnum.Aborted:
                    // CommandAborted needs exactly four entries, and the third must be a ushort
                    // for the interpreter's unboxing; this yields "Command 0:0 aborted!".
                    SetError(ErrorCodes.CommandAborted, new object[] { null, 0, (ushort)0, "" });
                    break;
                case StatusMessageEnum.FailedToGetMutex:
                    SetError(ErrorCodes.UnknownError);
                    break;
                case StatusMessageEnum.SelectedMessageHandlerDoesNotExist:
                    SetError(ErrorCodes.UnknownError);
                    break;
                case StatusMessageEnum.ArrayDetectionError:
                    // Only the third incoming value is kept, as the single serial entry that
                    // ArrayDetectionError expects.
                    SetError(ErrorCodes.ArrayDetectionError, new object[] { additionalData[2] });
                    break;
                case StatusMessageEnum.WrongChecksum:
                    SetError(ErrorCodes.WrongChecksum);
                    break;
                case StatusMessageEnum.WrongPacketNumber:
                    // Calls the base overload directly, so the message is given literally and no
                    // interpretation takes place.
                    base.SetError(266, "Wrong packet number!");
                    break;
                case StatusMessageEnum.LostConnectionToDevice:
                    SetError(ErrorCodes.UnknownError);
                    break;
                case StatusMessageEnum.NotAcknowledged:
                    SetError(ErrorCodes.CommandNotAcknowledged, additionalData);
                    break;
                case StatusMessageEnum.TrigTraceTimeout:
                    SetError(ErrorCodes.TrigTraceTimeout);
                    break;
                case StatusMessageEnum.Busy:
                    SetError(ErrorCodes.UnknownError);
                    break;
                case StatusMessageEnum.Timeout:
                    // Missing or short data is replaced by zeros, so the interpreter prints
                    // "Timeout when waiting for command 0000, 0000" instead of throwing.
                    if (additionalData == null
                        || additionalData.Length < 3)
                    {
                        additionalData = new object[] { 0, 0, ""};
                    }
                    SetError(ErrorCodes.Timeout, additionalData);
                    break;
                default:
                    break;
            }
        }
    }
}
