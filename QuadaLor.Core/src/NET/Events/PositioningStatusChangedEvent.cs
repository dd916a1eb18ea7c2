/*
 * Prism event reporting a positioning status change. It carries the source that reported it, the
 * new status and a message text, all set in the constructor and kept in public writable fields.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class PositioningStatusChangedEvent : PubSubEvent<PositioningStatusInfo>
    { }

    public class PositioningStatusInfo
    {
        public PositioningStatusInfo(PositioningStatusSourceEnum source, PositioningSystemStatusEnum status, string message)
        {
            PositioningStatusSource = source;
            Status = status;
            Message = message;

        }

        public PositioningStatusSourceEnum PositioningStatusSource;
        public PositioningSystemStatusEnum Status;
        public string Message;
    }
}
