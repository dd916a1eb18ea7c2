using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuadaLor.Core.NET
{
    /// <summary>
    /// Declares a phase calibration run over a list of receivers, driven by settings and a project
    /// settings service.
    /// </summary>
    public interface IPhaseCalibrationService
    {
        /// <summary>
        /// The task yields an overall ResultStatus, per-receiver results arrive through
        /// resultCallback, and log text with an integer goes to logTextCallback.
        /// </summary>
        Task<ResultStatus> PerformCalibrationAsync(PhaseCalibrationSettings settings,
            CancellationToken cancelToken,
            Action<IReceiverInfo, PhaseAndTemperatureResult> resultCallback,
            Action<string, int> logTextCallback,
            IProjectSettingsService projectSettingsService);

        IList<IReceiverInfo> Receivers { get; }
    }
}
