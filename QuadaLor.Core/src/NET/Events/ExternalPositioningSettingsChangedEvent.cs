/*
 * Prism event carrying positioning settings: the GPS connection method, a baud rate and the
 * positioning system, all as plain writable fields.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class ExternalPositioningSettingsChangedEvent : PubSubEvent<PositioningSettings>
    { }

    public class PositioningSettings
    {
        public GpsConnectionMethodEnum GpsConnectionMethod;
        public int BaudRate;
        public PositioningSystemEnum PositioningSystem;
    }
}
