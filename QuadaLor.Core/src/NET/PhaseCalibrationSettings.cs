/*
 * Settings for a phase calibration run and a record of one phase and temperature result. All
 * fields are public and start at zero, false or null, except WaitTimeAfterPhaseChange, which
 * starts at 50.
 */
using System.Collections.Generic;

namespace QuadaLor.Core.NET
{
    public class PhaseCalibrationSettings
    {
        public string BaseFileName;
        public int StartPhase;
        public int EndPhase;
        public int MaxTemperature;
        public int Runs;
        public bool SaveTraces;
        public int TracesPerPhase;
        public int WaitTimeAfterPhaseChange = 50;
    }

    public class PhaseAndTemperatureResult
    {
        public int Phase;
        public int Temperature;
        public int TraceCount;
        public ITraceData LastTrace;
        public List<int> VariationValues;
        public double Voltage;
    }
}
