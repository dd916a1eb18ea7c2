using System;
using System.ComponentModel;
using QuadaLor.Core;
using SysMath = System.Math;

namespace RaptorData
{
    /// <summary>
    /// ProjectStatus class
    /// </summary>
    public class ProjectStatus : IProjectStatus
    {
        /// <summary>
        /// Cleared to null by Clear, so readers must allow for no position having been received
        /// yet.
        /// </summary>
        public IPosData LastReceivedGpsPosition;

        /// <summary>
        /// Position from total station. When TT matching is not enabled, all traces above this position will be discarded
        /// </summary>
        public IPosData LastReceivedTotalStationPosition;

        /// <summary>
        /// Position of last trace that was received from GPR before internal positoning was lost
        /// </summary>
        public long LastValidTracePosition;

        /// <summary>
        /// Last handled wheel tick
        /// </summary>
        public int LatestHandledWheelTickPosition;

        /// <summary>
        /// Measure started with same position for start and end - After measure is started new pos will need to get accuracy &lt; x before it will be 
        /// deprecated
        /// </summary>
        public bool MeasureStartedWithNoPositionAllowance;

        /// <summary>
        /// Real tigger distance from wheel calibration
        /// </summary>
        public double RealTriggerDistanceInMetersForWheel;

        /// <summary>
        /// Trigger interval (ticks) from wheel calibration
        /// </summary>
        public uint TriggerIntervalInTicksForWheel;

        /// <summary>
        /// Currently used soil velocity
        /// </summary>
        public int SoilVelocityInMetersPerMicrosecond;

        /// <summary>
        /// Total length measured of all positions received from external positioning system
        /// </summary>
        public double TotalMetersFromPositioningSystem;

        /// <summary>
        /// Asynchronous invocation delegate, receiver of all events sent from this class
        /// </summary>
        private readonly AsyncOperation _asyncOperation;

        /// <summary>
        /// Rover logging class
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Current tick position
        /// </summary>
        private int _currentTickPosition;

        /// <summary>
        /// Current trace position
        /// </summary>
        private long _currentTracePosition;

        /// <summary>
        /// Number of satellites used by internal GPS
        /// </summary>
        private int _internalGpsSatellites;

        /// <summary>
        /// Number of stacks used of current delivery
        /// </summary>
        private ushort _stacksUsed;

        /// <summary>
        /// State of internal GPS
        /// </summary>
        private InternalGpsStateEnum _internalGpsState;

        /// <summary>
        /// Is measure ongoing
        /// </summary>
        private bool _measureOngoing;

        /// <summary>
        /// Current swath
        /// </summary>
        private int _swath;

        /// <summary>
        /// Position at swath start
        /// </summary>
        private long _wheelTickPositionAtSwathStart;

        /// <summary>
        /// Wheel direction
        /// </summary>
        private DirectionEnum _wheelTicksDirection;

        /// <summary>
        /// Factor between Y steering unit - trigger or distance, used when steering and trace numbers are different
        /// This will always be == 1 for; distance, gpr trace number and trigger steering unit
        /// </summary>
        public double FactorBetweenTraceNumberAndTriggerUnit { get; set; } = 1;

        /// <summary>
        /// Factor between tick and trace number, used when steering and trace numbers are different
        /// </summary>
        public double FactorBetweenTickAndTraceNumber { get; set; } = 1;

        /// <summary>
        /// Stop time for last swath
        /// </summary>
        public DateTime StopTimeForCurrentSwath { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Initializes project status with logger
        /// </summary>
        /// <param name="logger">Rover logger</param>
        public ProjectStatus(ILogger logger)
        {
            // The async operation is not set here, so every Raise method takes its
            // direct-invocation branch.
            _logger = logger;
        }

        /// <summary>
        /// Wheel tick changed
        /// </summary>
        public event Action<long> WheelTicksChangedEvent;

        /// <summary>
        /// Internal GPS state changed event
        /// </summary>
        public event EventHandler<InternalGpsStateEnum> InternalGpsStateChangedEvent;
 
        /// <summary>
        /// Value changed event
        /// </summary>
        public event Action<StatusValueTypeEnum, int> ValueChangedEvent;

        /// <summary>
        /// Array size
        /// </summary>
        public ArraySizeProperty ArraySizeAndPosition { get; internal set; }
       
        /// <summary>
        /// Current tick position
        /// </summary>
        public int CurrentTickPosition
        {
            get => _currentTickPosition;
            set
            {
                // Setting the same tick value again raises no wheel tick event.
                if (_currentTickPosition != value)
                {
                    _currentTickPosition = value;
                    RaiseWheelTickEvent(value);
                }
            }
        }

        /// <summary>
        /// Current trace position
        /// </summary>
        public long CurrentTracePosition
        {
            get => _currentTracePosition;
            set
            {
                if (_currentTracePosition != value)
                {
                    _currentTracePosition = value;
                    // LastValidTracePosition only ever grows here, so it keeps the highest trace
                    // reached even when the position later goes back. Only Clear lowers it.
                    if (LastValidTracePosition < value)
                    {
                        LastValidTracePosition = value;
                    }
                }
            }
        }

        /// <summary>
        /// Is an internal GPS found
        /// </summary>
        public bool InternalGpsFound { get; set; }

        /// <summary>
        /// Number of satellites 
        /// </summary>
        public int InternalGpsSatellites
        {
            get => _internalGpsSatellites;
            set
            {
                if (_internalGpsSatellites != value)
                {
                    _internalGpsSatellites = value;
                    RaiseValueChangedEvent(StatusValueTypeEnum.SatellitesInternalGps, value);
                }
            }
        }

        /// <summary>
        /// State of internal GPS
        /// </summary>
        public InternalGpsStateEnum InternalGpsState
        {
            get => _internalGpsState;
            set
            {
                if (_internalGpsState != value)
                {
                    // The log line is written before the field changes, and the event is raised
                    // only after the flag is set.
                    _logger.WriteLog(LogLevelEnum.Info, string.Format("Internal GPS state changed to {0}", value));
                    _internalGpsState = value;
                    // Reaching FixTime sets the flag again, so time messages from the internal GPS
                    // are initialized again after each new fix.
                    if (_internalGpsState == InternalGpsStateEnum.Ok)
                    {
                        TryInitializeTimeMessagesFromInternalGps = true;
                    }
                    RaiseInternalGpsStateEvent(value);
                }
            }
        }

        /// <summary>
        /// Is measure ongoing
        /// </summary>
        public bool MeasureOngoing
        {
            get => _measureOngoing;
            set
            {
                if (_measureOngoing != value)
                {
                    _measureOngoing = value;
                    RaiseMeasureStartedChangedEvent(_measureOngoing);
                }
            }
        }

        /// <summary>
        /// Number of stacks used
        /// </summary>
        public ushort StacksUsed
        {
            get => _stacksUsed;
            set
            {
                // Unlike the other properties there is no equality check, so every assignment
                // raises StacksUsed, even with the same value.
                _stacksUsed = value;
                RaiseValueChangedEvent(StatusValueTypeEnum.StacksUsed, value);
            }
        }

        /// <summary>
        /// DateTime for measure start of current swath
        /// </summary>
        public DateTime StartTimeForCurrentSwath { get; set; }

        /// <summary>
        /// Current swath
        /// </summary>
        public int Swath
        {
            get => _swath;
            set
            {
                if (_swath != value)
                {
                    _swath = value;
                    // This is raised directly on the calling thread and never posted through the
                    // async operation, unlike the other value changes.
                    ValueChangedEvent ?.Invoke(StatusValueTypeEnum.SwathNumber, value);
                }
            }
        }

        /// <summary>
        /// Wheel direction
        /// </summary>
        public DirectionEnum WheelTicksDirection
        {
            get => _wheelTicksDirection;
            set
            {
                if (_wheelTicksDirection != value)
                {
                    _wheelTicksDirection = value;
                    // The direction is sent as its integer value, so listeners must cast it back
                    // to DirectionEnum.
                    ValueChangedEvent ?.Invoke(StatusValueTypeEnum.WheelTicksDirection, (int)value);
                }
            }
        }

        /// <summary>
        /// Position at Swath start
        /// </summary>
        public long WheelTickPositionAtSwathStart
        {
            get => _wheelTickPositionAtSwathStart;
            // Plain storage with no change event.
            set => _wheelTickPositionAtSwathStart = value;
        }

        /// <summary>
        /// Calculate speed from received ticks and seconds
        /// </summary>
        /// <param name="ticks">Number of ticks</param>
        /// <param name="seconds">Number of seconds</param>
        /// <returns>Calculated speed</returns>
        public double CalculateSpeed(int ticks, double seconds)
        {
            // A zero interval would make the integer division throw DivideByZeroException, so an
            // uncalibrated wheel reports a speed of 0.
            if (TriggerIntervalInTicksForWheel > 0)
            {
                // The tick count is divided as whole numbers before the distance factor is
                // applied, so only complete trigger intervals count. Example: 250 ticks at 100
                // ticks per trigger gives 2 triggers; with 0.05 m per trigger over 1 s this is 0.1
                // m/s, times 3.6 gives 0.36 km/h. Negative tick counts from backward travel give
                // the same speed because of Abs. With zero seconds the double division gives
                // infinity, or NaN when no whole trigger was counted.
                return SysMath.Abs(ticks / TriggerIntervalInTicksForWheel * RealTriggerDistanceInMetersForWheel / seconds *3.6);
            }
            return 0;
        }

        /// <summary>
        /// Method for resetting all properties
        /// </summary>
        /// <param name="clearWhat">Which part of project status should we clear</param>
        public void Clear(ClearEnum clearWhat)
        {
            // Any value other than ClearAll keeps the swath number and satellite count and resets
            // only positions, distances and stacks.
            if (clearWhat == ClearEnum.All)
            {
                Swath = 0;
                InternalGpsSatellites = 0;
            }
            // From here on, backing fields are written directly, so clearing tick position, trace
            // position and stacks raises no change events. Swath and satellites above go through
            // their properties and do notify listeners when they change.
            _currentTracePosition = 0;
            LastValidTracePosition = 0;
            LastReceivedGpsPosition = null;
            LastReceivedTotalStationPosition = null;
            TotalMetersFromPositioningSystem = 0;
            _currentTickPosition = 0;
            LatestHandledWheelTickPosition = 0;
            _stacksUsed = 0;
        }

        public void RaiseInternalGpsStateEvent(InternalGpsStateEnum state)
        {
            if (InternalGpsStateChangedEvent != null)
            {
                // Passing -1 re-sends the state currently stored instead of a new one.
                state = ((int) state == -1 ? _internalGpsState : state);
                // Without an async operation, handlers run on the calling thread. Otherwise the
                // event is posted to the captured synchronization context.
                if (_asyncOperation == null)
                {
                    InternalGpsStateChangedEvent(this, state);
                }
                else
                {
                    _asyncOperation.Post(OnInternalGpsStateChanged, state);
                }
            }
        }

        /// <summary>
        /// Updates CurrentTracePosition based on CurrentTickPosition
        /// Measure directions can be either forwards or backwards and calibration for wheel direction can also be both 
        /// Only difference is that measure direction of backwards will make start positions be numbers bigger than zero while calibration direction of 
        /// backwards will subtract from current count. In case a measure is both started backwards and has backwards calibration all trace positions 
        /// will be positive again
        /// </summary>
        /// <param name="wheelMeasureDirection">Direction measure is done in</param>
        /// <param name="wheelCalibrationDirection">Direction wheel is turned when calibration is done</param>
        public void UpdateCurrentTracePosition(DirectionEnum wheelMeasureDirection, sbyte wheelCalibrationDirection)
        {
            // A zero interval leaves the trace position unchanged instead of throwing on the
            // integer division.
            if (TriggerIntervalInTicksForWheel > 0)
            {
                // Trace numbers start at 1, not 0. Example: tick 250 at 100 ticks per trigger
                // gives 250 / 100 + 1 = 3. The sign is then flipped once for each backward
                // direction, so a backward measure with a backward calibration comes out positive
                // again. Assigning through the property also moves LastValidTracePosition up when
                // the result is larger.
                CurrentTracePosition = (CurrentTickPosition / TriggerIntervalInTicksForWheel + 1) * (int)wheelMeasureDirection * wheelCalibrationDirection;
            }
        }

        private void OnInternalGpsStateChanged(object state)
        {
            if (InternalGpsStateChangedEvent != null)
            {
                InternalGpsStateEnum internalGpsState = (InternalGpsStateEnum)state;
                InternalGpsStateChangedEvent(this, internalGpsState);
            }
        }

        private void OnValueChanged(object typeAndValue)
        {
            // The payload is the two-element array built by the Raise methods: the value type
            // first, then a boxed int. A value boxed as any other type would make the unboxing
            // cast throw.
            object[] typeAndValueInternal = typeAndValue as object[];
            if (typeAndValueInternal != null)
            {
                ValueChangedEvent?.Invoke((StatusValueTypeEnum)typeAndValueInternal[0], (int)typeAndValueInternal[1]);
            }
        }

        private void OnWheelTick(object tick)
        {
            // The tick was boxed as a long in RaiseWheelTickEvent, so it must be unboxed as long
            // and not as int.
            WheelTicksChangedEvent?.Invoke((long)tick);
        }

        /// <summary>
        /// The int tick position widens to long here, which matches the Action&lt;long&gt;
        /// signature of the event.
        /// </summary>
        private void RaiseWheelTickEvent(long ticks)
        {
            if (WheelTicksChangedEvent != null)
            {
                if (_asyncOperation == null)
                {
                    WheelTicksChangedEvent(ticks);
                }
                else
                {
                    _asyncOperation.Post(OnWheelTick, ticks);
                }
            }
        }

        public bool TryInitializeTimeMessagesFromInternalGps = true;

        private void RaiseMeasureStartedChangedEvent(bool started)
        {
            if (ValueChangedEvent != null)
            {
                if (_asyncOperation == null)
                {
                    ValueChangedEvent(StatusValueTypeEnum.MeasureStarted, started ? 1 : 0);
                }
                else
                {
                    // The integer value 1 or 0 is boxed in an array so OnValueChanged can unpack
                    // it after the post.
                    _asyncOperation.Post(OnValueChanged, new object[] {StatusValueTypeEnum.MeasureStarted, started ? 1 : 0});
                }
            }
        }

        private void RaiseValueChangedEvent(StatusValueTypeEnum valueType, int value)
        {
            if (ValueChangedEvent != null)
            {
                if (_asyncOperation == null)
                {
                    ValueChangedEvent(valueType, value);
                }
                else
                {
                    _asyncOperation.Post(OnValueChanged, new object[] {valueType, value});
                }
            }
        }

        /// <summary>
        /// Update latest handled tick position after wheel ticks have been handled
        /// </summary>
        public void SetCurrentWheelTickPositionAsHandled()
        {
            // This marks every tick up to the current position as processed. Clear sets both
            // values back to 0.
            LatestHandledWheelTickPosition = CurrentTickPosition;
        }
    }
}
