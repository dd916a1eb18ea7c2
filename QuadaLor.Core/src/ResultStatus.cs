/*
 * Carries the outcome of an operation as an integer code plus message, with an optional receiver
 * serial number, extra data and a command status; the generic subclass adds a return value. Codes
 * 1 to 99 are warnings that still count as success, 100 and above are errors, and negative codes
 * count as success without being warnings.
 */
namespace QuadaLor.Core
{
	public class ResultStatus
	{
		#region Public fields
		public int ErrorCode;
		public ulong SerialNumberOfReceiver;
		public object AdditionalInfo;
		public StatusMessageEnum CommandStatus;
		#endregion

		#region Constructor
		public ResultStatus(int errorCode = 0, string error = null, StatusMessageEnum commandStatus = StatusMessageEnum.Ok)
		{
			this.Error = error;
			this.SerialNumberOfReceiver = 0;
			this.CommandStatus = commandStatus;
			this.ErrorCode = errorCode;
			this.AdditionalInfo = null;
		}
		#endregion

		#region Public properties
		public bool IsSuccess
		{
			get
			{
				return ErrorCode <= 99;
			}
		}

		public bool IsWarning
		{
			get
			{
				return (ErrorCode >= 1 && ErrorCode <= 99);
			}
		}
		public bool IsError
		{
			get {
				return (ErrorCode >= 100);
			}
		}
		public string Error { get; protected set; }
		#endregion

		#region Public methods
		public void SetError(int errorCode, string error)
		{
			ErrorCode = errorCode;
			Error = error;
		}

		public void SetError(ErrorCodesCommonEnum errorCode, string errorMessage)
		{
			ErrorCode = (int)errorCode;
			Error = errorMessage;
		}

		/// <summary>
		/// Copies code, message and AdditionalInfo only; CommandStatus and SerialNumberOfReceiver
		/// keep their current values.
		/// </summary>
		public void SetError(ResultStatus source)
		{
			ErrorCode = source.ErrorCode;
			Error = source.Error;
			AdditionalInfo = source.AdditionalInfo;
		}
		#endregion
	}

	public class ResultStatus<T> : ResultStatus
	{
		#region Public fields
		public T ReturnValue;
		#endregion

		#region Public methods
		public void SetError(ResultStatus<T> source)
		{
			ReturnValue = source.ReturnValue;
			base.SetError(source);
		}

		#endregion

	}
}
