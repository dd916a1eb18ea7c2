/*
 * Prism event whose string payload names a requested view.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class RequestViewEvent : PubSubEvent<string>
    {
    }
}
