/*
 * Bindable description of a unit with its Abbrevation, a fixed conversion factor and a settable
 * presentation factor that starts at 1.
 */
using Prism.Mvvm;

namespace QuadaLor.Core
{
    public class UnitInfo : BindableBase
    {
        public enum UnitTypeEnum
        {
            MeterOrFeet,
            CmOrInch
        }
        private string _abbrevation;
        private const double _meterToFeetFactor = 3.2808399;
        private const double _cmToInchFactor = 0.3937007874015748;

        public string Abbrevation
        {
            get => _abbrevation;

            // SetProperty raises PropertyChanged only when the value differs; the constructor
            // writes the field directly, so the initial value raises nothing.
            private set => SetProperty(ref _abbrevation, value);
        }

        public double ConversionFactor { get; }
        public double PresentationFactor = 1;
        public UnitInfo(string abbrevation, double conversionFactor)
        {
            _abbrevation = abbrevation;
            ConversionFactor = conversionFactor;
        }
    }
}
