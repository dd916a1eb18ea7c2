using System.Linq;
using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// Reads stored traces of a channel and computes the values a single trace view shows for
    /// them.
    /// </summary>
    public class TraceHelperService
    {
        /// <summary>
        /// Reads one stored trace. Trace numbers start at 1.
        /// </summary>
        public virtual ResultStatus<ITraceData> GetTrace(IChannelData channel, uint traceNumber)
        {
            var result = new ResultStatus<ITraceData>();
            if (channel == null)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, Resources.Error_NoChannelDataExist_Text);
                return result;
            }

            var traces = channel.GetTraces(traceNumber, traceNumber);
            if (traces.IsError)
            {
                result.SetError(traces);
                return result;
            }

            result.ReturnValue = traces.ReturnValue?.FirstOrDefault();
            if (result.ReturnValue == null)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, Resources.Error_NoDataExist_OpenSwathAndTryAgain_Text);
            }
            return result;
        }

        /// <summary>
        /// Calibration accuracy of a trace made of the given number of runs; the first run ends
        /// after samples / runs samples.
        /// </summary>
        public virtual double CalculateCalibrationValue(ITraceData trace, ushort runs)
        {
            if (trace == null || runs == 0)
            {
                return 0;
            }
            return trace.CalculateCalibrationAccuracy(runs, (uint)(trace.NumberOfSamples / runs));
        }
    }
}
