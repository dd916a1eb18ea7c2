/*
 * Prism event carrying a swath number and an integer progress value, both set through the
 * constructor.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class OpenSwathEvent : PubSubEvent<OpenSwathInfo>
    { }

    public class OpenSwathInfo
    {
        public OpenSwathInfo(int swathNumber, int progress)
        {
            SwathNumber = swathNumber;
            Progress = progress;
        }

        public int SwathNumber;
        public int Progress;
    }
}
