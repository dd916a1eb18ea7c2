/*
 * Wraps one channel position for grid binding, exposing its name, active flag and X position. The
 * X is stored in meters and shown in the unit system chosen by Constants.UnitSystem.
 */
using System;
using System.ComponentModel;
using RaptorData;
using QuadaLor.Core;

namespace Talon.ViewModels
{
    public class ChannelConfigViewModel : INotifyPropertyChanged
    {
        IChannelPositionsInfo channelConfig;

        public ChannelConfigViewModel(IChannelPositionsInfo config)
        {
            this.channelConfig = config;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string Name { get { return this.channelConfig.Name; } }


        public bool Active {
            get { return this.channelConfig.Active; }
            set
            {
                // Setting Active raises no change notification.
                this.channelConfig.Active = value;
            }
        }


        [DisplayName("X position")]
        public double XposRelative
        {
            // Rounded to 4 decimals after conversion, so the shown value may differ slightly from
            // the stored one.
            get { return Math.Round(CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, this.channelConfig.XposRelative), 4); }
            set
            {
                double valInMeter = CoreService.ConvertToMeterFromMeterOrFeet(Constants.UnitSystem, value);
                // The comparison is done in meters. Only a real change is stored and raises
                // XposRelative, which the list view model re-raises as WidthBetweenOuterChannels.
                if (this.channelConfig.XposRelative != valInMeter)
                {
                    this.channelConfig.XposRelative = valInMeter;
                    OnPropertyChanged("XposRelative");
                }
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
