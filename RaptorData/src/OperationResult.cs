/*
 * Lets errors be set on the shared result status from an ErrorCodes value: the code is cast to
 * int, and its message is built by ErrorCodeInterpretator from any extra data.
 */
using QuadaLor.Core;

namespace RaptorData {
    class OperationResult : ResultStatus {
        /// <summary>
        /// Called with no arguments, this gives a result with ErrorCodes.None, no message and Ok
        /// status.
        /// </summary>
        public OperationResult(ErrorCodes errorCode = ErrorCodes.None,
                               string error = null) : base((int)errorCode, error, StatusMessageEnum.Ok)
        {
        }
        public void SetError(ErrorCodes errorCode, params object[] additionalData) {
            string message = ErrorCodeInterpretator.GetErrorMessage(errorCode, additionalData);
            base.SetError((int)errorCode, message);
        }
    }

    class OperationResult<T> : ResultStatus<T> {
        public void SetError(ErrorCodes errorCode, params object[] additionalData) {
            string message = ErrorCodeInterpretator.GetErrorMessage(errorCode, additionalData);
            base.SetError((int)errorCode, message);
        } 
    }
}
