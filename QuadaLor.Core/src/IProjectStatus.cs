using System;
using System.Dynamic;

namespace QuadaLor.Core
{
    /// <summary>
    /// Live status of the running project: wheel and trace positions, internal GPS state and swath
    /// timing.
    /// </summary>
    public interface IProjectStatus
    {
        /// <summary>
        /// Called when value changes
        /// </summary>
        event EventHandler<InternalGpsStateEnum> InternalGpsStateChangedEvent;

        /// <summary>
        /// Called when value changes
        /// </summary>
        event Action<StatusValueTypeEnum, int> ValueChangedEvent;

        /// <summary>
        /// Called when wheel position changes
        /// </summary>
        event Action<long> WheelTicksChangedEvent;

        /// <summary>
        /// Gets the array size array position property
        /// </summary>
        ArraySizeProperty ArraySizeAndPosition { get; }

        /// <summary>
        /// Wheel tick counter position last reported by the receiver.
        /// </summary>
        int CurrentTickPosition { get; set; }

        /// <summary>
        /// Trace position derived from ticks; long, so it does not overflow during long swaths.
        /// </summary>
        long CurrentTracePosition { get; set; }

        /// <summary>
        /// Get the factor between trigger unit (ticks or speed) and trace number
        /// </summary>
        double FactorBetweenTraceNumberAndTriggerUnit { get; }

        /// <summary>
        /// Number of trace positions per wheel tick, used to convert tick counts into trace
        /// numbers.
        /// </summary>
        double FactorBetweenTickAndTraceNumber { get; }

        bool InternalGpsFound { get; set; }

        int InternalGpsSatellites { get; set; }

        InternalGpsStateEnum InternalGpsState { get; set; }

        bool MeasureOngoing { get; set; }

        ushort StacksUsed { get; set; }

        DateTime StartTimeForCurrentSwath { get; set; }

        DateTime StopTimeForCurrentSwath { get; set; }

        /// <summary>
        /// Index of the swath currently being measured or open.
        /// </summary>
        int Swath { get; }

        /// <summary>
        /// Gets or sets the wheel ticks direction
        /// </summary>
        DirectionEnum WheelTicksDirection { get; set; }

        /// <summary>
        /// Tick position at swath start, subtracted to get the distance along the swath.
        /// </summary>
        long WheelTickPositionAtSwathStart { get; set; }

        /// <summary>
        /// Calculates the speed based on slower counter ticking
        /// </summary>
        /// <param name="ticks">Counted ticks</param>
        /// <param name="seconds">Time between ticking</param>
        double CalculateSpeed(int ticks, double seconds);

        /// <summary>
        /// clearWhat selects which group of status values is reset.
        /// </summary>
        void Clear(ClearEnum clearWhat);

        /// <summary>
        /// Marks the current tick position as processed so it is not counted again.
        /// </summary>
        void SetCurrentWheelTickPositionAsHandled();

        /// <summary>
        /// wheelCalibrationDirection is a sign factor of +1 or -1 that flips tick direction to
        /// match how the wheel was calibrated.
        /// </summary>
        void UpdateCurrentTracePosition(DirectionEnum wheelMeasureDirection, sbyte wheelCalibrationDirection);
    }
}
