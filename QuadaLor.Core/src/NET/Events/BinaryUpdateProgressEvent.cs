/*
 * Prism event carrying a receiver's binary update progress. StateOk starts true, so only a failure
 * needs setting.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class BinaryUpdateProgressEvent : PubSubEvent<BinaryUpdateProgressInfo>
    { }

    public class BinaryUpdateProgressInfo
    {
        public IReceiverInfo Receiver;
        public double Progress;
        public bool StateOk = true;
    }
}
