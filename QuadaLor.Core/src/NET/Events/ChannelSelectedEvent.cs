/*
 * Prism event whose payload is the selected channel as an int.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class ChannelSelectedEvent : PubSubEvent<int>
    { }
}
