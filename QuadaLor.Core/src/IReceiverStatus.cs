/*
 * Holds a receiver's live status: battery level, connection state, last keep-alive time,
 * temperature, startup status and pending stop, with property change notification for observers.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuadaLor.Core
{
    public interface IReceiverStatus : INotifyPropertyChanged
    {
        uint BatteryLevel { get; set; }

        ChannelStatusEnum ConnectionStatus { get; set; }

        DateTime LastKeepAliveReceived { get; set; }

        int StartIndexForChannelData { get; }

        StartupStatus StartupStatus { get; set; }

        bool StopMeasurePending { get; set; }

        int TemperatureCelsius { get; set; }
    }
}
