/*
 * Prism event that publishes a receiver list for antenna detection completion.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class AntennaDetectionCompleteEvent : PubSubEvent<IReceiverList>
    { }
}
