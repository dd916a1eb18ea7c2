using System;
using System.Threading.Tasks;

namespace QuadaLor.Core
{
    public static class Extensions
    {
        public static double ToRadians(this double val)
        {
            // Example: 180 becomes Math.PI.
            return (Math.PI / 180) * val;
        }

        public static double ToDegrees(this double val)
        {
            return (180.0 / Math.PI) * val;
        }
        /// <summary>
		/// You can use this method after you have finished awaiting a task, and you want to make sure any exception in that task is logged
		/// </summary>
		/// <param name="task"></param>
        public static void ForgetTaskResultButNotExceptions(this Task task)
        {
            // Runs only when the task faults. t.Exception is the AggregateException, so the logged
            // message is the wrapper's text, while the inner exceptions travel in the exception
            // object.
            task.ContinueWith(t => Logger.WriteLog(LogLevelEnum.Error, t.Exception.Message, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
