using System;
using System.ComponentModel;
using QuadaLor.Core;

namespace RaptorData
{
    /// <summary>
    /// Holds status information about the receiver
    /// </summary>
    public class ReceiverStatus : IReceiverStatus, INotifyPropertyChanged
    {
        /// <summary>
        /// How many keepalives has been missed.
        /// Used to detect connection loss
        /// </summary>
        public int MissedKeepAlive;        

        /// <summary>
        /// If MeasureStarted command was sent to the receiver
        /// </summary>
        public bool MeasureStartedSent;

        #region Fields for public properties

        private uint _batteryLevel = 0;
        private IChannelData[] _channelData;
        internal EventHandler<ChannelStatusEnum> _connectionStateChangedCallback;
        private int _internalChannelIndexModifier = 0;
        private int _temperatureCelsius = 0;

        #endregion

        /// <summary>
        /// Most recent battery level
        /// </summary>
        public uint BatteryLevel
        {
            get => _batteryLevel;
            set
            {
                // The event is raised only on an actual change, so repeated identical readings do
                // not notify listeners.
                if (_batteryLevel!=value)
                {
                    _batteryLevel = value;
                    OnPropertyChanged(nameof(BatteryLevel));
                }                
            }
        }

        /// <summary>
        /// Current connection status
        /// </summary>
        public ChannelStatusEnum ConnectionStatus
        { get; set; }

        /// <summary>
        /// Holds last transmit received
        /// </summary>
        public DateTime LastKeepAliveReceived { get; set; }

        /// <summary>
        /// Tracks the start index and is used to detect if we have missed traces
        /// </summary>
        public int StartIndexForChannelData { get; private set; }
        
        /// <summary>
        /// Startup status for the receiver
        /// </summary>
        public StartupStatus StartupStatus { get; set; }

        /// <summary>
        /// Holds if SetStopPending is currently processing
        /// </summary>
        public bool StopMeasurePending { get; set; }
        
        /// <summary>
        /// Most recent temperature in Celsius
        /// </summary>
        public int TemperatureCelsius
        {
            get => _temperatureCelsius;
            set
            {
                if (_temperatureCelsius!=value)
                {
                    _temperatureCelsius = value;
                    OnPropertyChanged(nameof(TemperatureCelsius));
                }
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        public IChannelData GetChannelStatus(byte internalChannel)
        {
            // Returns null instead of throwing when no channel data is set or the shifted index
            // falls outside the array. With a shift of -1, internal channel 0 gives slot -1 and
            // yields null.
            if (_channelData!=null && _internalChannelIndexModifier + internalChannel >= 0 && _internalChannelIndexModifier + internalChannel < _channelData.Length)
            {
                return _channelData?[_internalChannelIndexModifier + internalChannel];
            }

            return null;
        }

        /// <summary>
        /// Retrieve current ChannelData pointed to by the receiver
        /// </summary>
        /// <returns></returns>
        public IChannelData[] GetChannelStatus()
        {
            return _channelData;
        }

        /// <summary>
        /// If we set a SetStopPending command we need to store the information about when it should stop allowing us to calculate
        /// if more traces are allowed to be received or if we have to discard 
        ///
        /// Sets the value _channelData[internalChannel].StopPendingUntilLastTrace=lastTrace;
        /// </summary>
        /// <param name="internalChannel">Internal channel</param>
        /// <param name="lastTrace">The last trace sent to us in the future</param>
        /// <exception cref="IndexOutOfRangeException">If the resulting channel index is outside the channel data an exception is thrown</exception>
        public void SetStopPending(byte internalChannel, uint lastTrace)
        {
            // Unlike GetChannelStatus, there is no bounds or null check here. SetChannelData must
            // have run first, and the shifted index must be in range.
            _channelData[internalChannel + _internalChannelIndexModifier].StopPendingUntilLastTrace = lastTrace;

            // The cast requires every element passed to SetChannelData to be a ChannelData. Any
            // other IChannelData implementation throws InvalidCastException here.
            int missedCount = ((ChannelData)_channelData[internalChannel + _internalChannelIndexModifier]).MissedTracesOccationsCount;
            if (missedCount>0) //Ok, so we do have a missed trace at this time. Might just be in the future.
            {
                Logger.WriteLog(LogLevelEnum.Warning, $"Channel {_channelData[internalChannel + _internalChannelIndexModifier].ChannelIndex} has {missedCount} missed trace occations!");
            }
        }

        /// <summary>
        /// Updates the ChannelStatus to include the new value. This will reset all traces before the startIndexForChannelData also
        /// </summary>
        /// <param name="ri">ReceiverInfo object (used to calculate internal channel index for Ara)</param>
        /// <param name="channels">Channel data to set</param>
        /// <param name="startIndexForChannelData"></param>
        public void SetChannelData(ReceiverInfo ri, IChannelData[] channels, int startIndexForChannelData)
        {            
            // A setting of 1 shifts lookups down by one, so internal channel 1 reads array slot 0
            // and channel 4 reads slot 3. Any other setting uses the channel number as the slot.
            _internalChannelIndexModifier = ri.InternalChannelSetting == 1 ? -1 : 0; //Ara has 0-3, Lynx has 1-4
            StartIndexForChannelData = startIndexForChannelData;
            // The array is kept by reference, so later changes by the caller show through
            // GetChannelStatus().
            _channelData = channels;
        }

        /// <summary>
        /// Updates the internal channel indx based on receive type
        /// </summary>
        /// <param name="ri"></param>
        public void UpdateChannelIndex(ReceiverInfo ri)
        {
            // Only the index shift changes; the stored channel data and start index stay as they
            // are.
            _internalChannelIndexModifier = ri.InternalChannelSetting == 1 ? -1 : 0; //Ara has 0-3, Lynx has 1-4
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
