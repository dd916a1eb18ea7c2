namespace QuadaLor.Core.NET
{
    /// <summary>
    /// The satellite systems of the internal u-blox GNSS receiver; the values are u-blox's gnssId,
    /// as sent in the GNSS configuration message.
    /// </summary>
    public enum GnssSystemEnum : byte
    {
        GPS = 0,
        SBAS = 1,
        Galileo = 2,
        BeiDou = 3,
        IMES = 4,
        QZSS = 5,
        GLONASS = 6
    }
}
