/*
 * Prism event that passes a MeasureEventArgs to subscribers for measurement start or stop.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class MeasureStartStopEvent : PubSubEvent<MeasureEventArgs>
    {
    }
}
