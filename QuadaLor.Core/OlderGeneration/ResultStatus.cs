/*
 * Two result carriers: ResultStatus2 holds an outcome and a message, while the ResultStatus struct
 * adds a receiver serial number and an untyped return value.
 */
namespace QuadaLor.Core
{
    public class ResultStatus2
    {
        public SuccessEnum Success;

        public string Message;
    }

    public struct ResultStatus

    {
        public ulong SerialNumberOfReceiver;

        public object ReturnValue;

        public SuccessEnum Success;

        public string Error;

        /// <summary>
        /// This is never assigned, so it holds the default struct: Success is Ok (0) and the
        /// references are null.
        /// </summary>
        public static ResultStatus Empty;

        public ResultStatus(SuccessEnum success = SuccessEnum.Ok)
        {
            this.Success = success;
            this.Error = null;
            this.SerialNumberOfReceiver = 0;
            this.ReturnValue = null;
        }

        /// <summary>
        /// Because this is a struct method, it changes only the copy it is called on.
        /// </summary>
        public void SetErrorMessage(string error)
        {
            this.Error = error;
            this.Success = SuccessEnum.Error;
        }
    }
}
