/*
 * Prism event that publishes a receiver's info as its state.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class ReceiverStateEvent : PubSubEvent<IReceiverInfo>
    { }
}
