/*
 * Turns each new bearing into a series of small, paced rotation steps on a background task, so the
 * map turns gradually instead of jumping. Writing CurrentBearing releases a one-slot semaphore
 * that wakes ProcessRotations. ProcessRotations moves _currentRotation toward the signed angle
 * between the current bearing and the target bearing, and raises RotationDegreeChanged after every
 * step. SetRotationSettings sets that target and resets the accumulated rotation to 0. Dispose or
 * Close cancel the loop through the shared token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core;

namespace Talon.Controls
{
    public partial class MapViewControl
    {
        private class RotateHandler: IDisposable
        {
            public event Action<Double> RotationDegreeChanged;

            /// <summary>
            /// The pause in milliseconds before each step, with the degrees moved per step in the
            /// next array. Both are indexed by |delta| / 72, so a far-off target gets shorter
            /// pauses and bigger steps.
            /// </summary>
            private readonly int[] _updateTimeForDegrees = { 60, 50, 40, 30, 20 };

            private readonly int[] _degreeChangesForDegreeDelta = { 2, 4, 6, 8, 10 };

            private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
            private readonly CancellationToken _cancellation;

            /// <summary>
            /// Starts at 0 with a maximum of 1, so it carries only a single wake-up signal. Bearing
            /// updates that arrive before the loop wakes merge into that one signal, and the loop
            /// reads the latest bearing anyway.
            /// </summary>
            private readonly SemaphoreSlim _waitForRotation = new SemaphoreSlim(0,1);

            private bool _hasBearingChanged;

            private double _currentRotation;

            private double _targetBearing;
            
            private double _currentBearing;

            private bool _processed;

            public RotateHandler()
            {
                _cancellation = _tokenSource.Token;
                Helper.ForgetTaskResultButNotExceptions(Task.Run(() => ProcessRotations()));
            }
            
            public void Dispose()
            {
                _tokenSource.Cancel();
            }

            public double CurrentBearing
            {
                get => _currentBearing;
                set
                {
                    _currentBearing = value;
                    _hasBearingChanged = true;
                    _processed = false;
                    if (_waitForRotation.CurrentCount == 0)
                    {
                        _waitForRotation.Release(1);
                    }
                }
            }

            public double TargetBearing => _targetBearing;

            public void Close()
            {
                _tokenSource.Cancel();
                // The release is skipped when the count is already 1, so it cannot exceed the maximum.
                if (_waitForRotation != null && _waitForRotation.CurrentCount == 0)
                {
                    _waitForRotation.Release();
                }
            }

            public void SetRotationSettings(int rotateTo)
            {
                _hasBearingChanged = false;
                _currentRotation = 0;
                _targetBearing = rotateTo;
                RotationDegreeChanged?.Invoke(0);
            }

            private async Task ProcessRotations()
            {
                var angleIntervals = _updateTimeForDegrees.Length;
                while(!_cancellation.IsCancellationRequested)
                {
                    while((!_hasBearingChanged || _processed) && !_cancellation.IsCancellationRequested)
                    {
                        await _waitForRotation.WaitAsync(_cancellation);
                    }

                    var firstRun = true;

                    while (!_cancellation.IsCancellationRequested && !_processed)
                    {
                        // The signed turn still to make. For example, target 0, bearing 350 and
                        // rotation 0 give (0 − 350 + 540) % 360 − 180 = 10.
                        var deltaDegree = ((_targetBearing - _currentBearing - _currentRotation + 540) % 360) - 180;
                    
                        if (firstRun && Math.Abs(deltaDegree) < 2)
                        {
                            _processed = true;
                            break;
                        }
                        firstRun = false;
                        // Example: a remaining 100° gives 100 / 72 = 1, so the loop waits 50 ms
                        // and turns 4°. A remaining 180° gives index 2. An index equal to the
                        // array length is pulled back to the last entry.
                        var index = (int)Math.Abs(deltaDegree /(360 / angleIntervals));
                        if (index == angleIntervals)
                        {
                            index--;
                        }

                        Thread.Sleep(_updateTimeForDegrees[index]);
                        // When less than one step remains, the rotation snaps to the exact final
                        // angle and the loop stops after raising the event.
                        if (Math.Abs(deltaDegree) < _degreeChangesForDegreeDelta[index])
                        {
                            _currentRotation = (_targetBearing - _currentBearing + 540) % 360 - 180;
                            _processed = true;
                        }
                        else
                        {
                            if (deltaDegree < 0)
                            {
                                _currentRotation -= _degreeChangesForDegreeDelta[index];
                            }
                            else
                            {
                                _currentRotation += _degreeChangesForDegreeDelta[index];
                            }

                            if (Math.Abs(_currentBearing + _currentRotation - _targetBearing) < 1)
                            {
                                _currentRotation = (_targetBearing - _currentBearing + 540) % 360 - 180;
                                _processed = true;
                            }
                        }
                        RotationDegreeChanged?.Invoke(_currentRotation);
                    }

                    _processed = true;
                }
            }
        }
    }
}
