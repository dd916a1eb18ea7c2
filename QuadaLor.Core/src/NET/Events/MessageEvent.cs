/*
 * Prism event carrying a message type set at construction, plus a numeric Value that stays 0
 * unless assigned.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class MessageEvent : PubSubEvent<MessageInfo>
    { }

    public class MessageInfo
    {
        public MessageInfo(MessageEventTypeEnum eventType)
        {
            EventType = eventType;
        }

        public MessageEventTypeEnum EventType;
        public double Value;
    }
}
