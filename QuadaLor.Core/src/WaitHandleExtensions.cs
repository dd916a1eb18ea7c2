using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuadaLor.Core
{
    /// <summary>
    /// Adds a <see cref="WaitOneAsync"/> method to the <see cref="System.Threading.WaitHandle"/> class,
    /// allowing to await a mutex, event, semaphore, etc.
    /// </summary>
    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Wait for a System.Threading.WaitHandle to receive a signal or for a timeout to happen.
        /// </summary>
        /// <param name="waitHandle">Handle to wait for</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="timeoutMilliseconds">Timeout in milliseconds. Default is -1 (no timeout)</param>
        /// <returns>Task that can be awaited</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ObjectDisposedException" />
        public static Task WaitOneAsync(this WaitHandle waitHandle, CancellationToken cancellationToken, int timeoutMilliseconds = -1)
        {
            if (waitHandle == null)
            {
                throw new ArgumentNullException("waitHandle");
            }

            TaskCompletionSource<bool> tcs = new();
            // Cancellation and timeout both end the task as canceled, so its status cannot tell
            // them apart.
            CancellationTokenRegistration ctr = cancellationToken.Register(() => { _ = tcs.TrySetCanceled(); });
            // -1 or any lower value waits without limit. 0 tests the handle once and returns.
            TimeSpan timeout = timeoutMilliseconds > -1 ? TimeSpan.FromMilliseconds(timeoutMilliseconds) : Timeout.InfiniteTimeSpan;
            // executeOnlyOnce is true, so the callback completes the task at most once.
            RegisteredWaitHandle rwh = ThreadPool.RegisterWaitForSingleObject(waitHandle, new WaitOrTimerCallback((_, timedOut) => { if (timedOut) { _ = tcs.TrySetCanceled(); } else { _ = tcs.TrySetResult(true); } }), null, timeout, true);

            Task<bool> t = tcs.Task;
            // Runs on every outcome because of CancellationToken.None. It releases both the wait
            // registration and the token registration.
            _ = t.ContinueWith(task => { _ = rwh.Unregister(null); ctr.Dispose(); }, CancellationToken.None);

            return t;
        }
    }
}
