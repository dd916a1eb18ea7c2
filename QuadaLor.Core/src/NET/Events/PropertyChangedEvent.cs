/*
 * Prism event pairing a PropertyEnum key with its new value, boxed as object.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class PropertyChangedEvent : PubSubEvent<PropertyChangedInfo>
    { }

    public class PropertyChangedInfo
    {
        public PropertyEnum Property;
        public object NewValue;
    }
}
