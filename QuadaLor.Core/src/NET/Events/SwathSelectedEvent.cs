/*
 * Prism event whose payload is the selected swath number as an int.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class SwathSelectedEvent : PubSubEvent<int>
    {
    }
}
