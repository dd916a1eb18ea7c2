using CommonControls;

namespace Talon.Controls
{
    /// <summary>
    /// Number formats of the up/down editors of the settings: a length in meters or feet, the same
    /// with one more decimal, or a whole number.
    /// </summary>
    public enum FormatTypeEnum
    {
        LengthMeterOrFeet,
        LengthMeterOrFeetHighPrecision,
        NumberFullInteger,
    }

    public static class FormatTypeExtensions
    {
        /// <summary>
        /// Sets the editor's decimals for the format: 2 for a length, 3 for a precise length and 0
        /// for a whole number.
        /// </summary>
        public static void SetNumericFormat(this UpDownNumericEdit edit, FormatTypeEnum format, decimal increment)
        {
            switch (format)
            {
                case FormatTypeEnum.LengthMeterOrFeet:
                    edit.SetNumericFormat(2, increment);
                    break;
                case FormatTypeEnum.LengthMeterOrFeetHighPrecision:
                    edit.SetNumericFormat(3, increment);
                    break;
                default:
                    edit.SetNumericFormat(0, increment);
                    break;
            }
        }
    }
}
