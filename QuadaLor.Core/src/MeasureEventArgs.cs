/*
 * Carries the start/stop state, the result and an error text of a measurement event.
 */
namespace QuadaLor.Core
{
    public class MeasureEventArgs
    {
        public MeasureStartAndStopStatesEnum StartStopState;
        private SuccessEnum _resultState;
        public string Error;
        /// <summary>
        /// The setter writes only while the result is still NotSet, so the first real result
        /// sticks; the constructor assigns the field directly and bypasses that guard.
        /// </summary>
        public SuccessEnum ResultState
        {
            get => _resultState;
            set
            {
                if (_resultState == SuccessEnum.NotSet)
                {
                    _resultState = value;
                }
            }
        }
        public MeasureEventArgs(MeasureStartAndStopStatesEnum startStopState, SuccessEnum resultState)
        {
            StartStopState = startStopState;
            _resultState = resultState;
        }
        public MeasureEventArgs()
        {
        }
    }
}
