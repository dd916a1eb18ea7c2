using QuadaLor.Core;

namespace ReceiverManager
{
    internal class OperationResult<T> : ResultStatus<T>
    {
        /// <summary>
        /// Function for setting the error code of the current result.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="additionalData">Additional data</param>
        public void SetError(ErrorCodes errorCode, params object[] additionalData)
        {
            // The message is built before anything is assigned, so a throw here leaves the result
            // unchanged.
            string errorMessage = ErrorCodeInterpretator.GetErrorMessage(errorCode,additionalData);
            AdditionalInfo = additionalData;
            SetError((int)errorCode, errorMessage);
        }
    }
}
