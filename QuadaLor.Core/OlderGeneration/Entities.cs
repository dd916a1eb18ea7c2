/*
 * Declares the small enums shared by the library and a geometry record that derives a bearing from
 * a corner position. It also declares two interfaces: one turns a received datagram into a typed
 * message, and the other sends text.
 */
using System;

namespace QuadaLor.Core
{
    public enum CoordinateSystemEnum
    {
        /**
         * These are the legacy Talon GPS coordinates
         */
        GPS = 0,

        /**
         * These are the X,Y millimeters coordinates
         */
        CartesianCoordinates = 1,

        /// <summary>
        /// UTM has no explicit value, so it is 2, one past CartesianCoordinates.
        /// </summary>
        UTM
    }

    /// <summary>
    /// The values are distinct powers of two, so levels combine; for example, SentPacketInformation
    /// | CountDownEvents is 5.
    /// </summary>
    [Flags]
    public enum DebugLoggingLevelsEnum
    {
        None = 0,
        SentPacketInformation = 1,
        ReceivedAnswerInformation = 2,
        CountDownEvents = 4,
        RadarDataViewEvents = 8,
        KeepAlve = 16
    }

    /// <summary>
    /// Members are numbered implicitly, from Invalid = 0 to SimulationMode = 8.
    /// </summary>
    public enum GpsFixLevelsEnum
    {
        Invalid,
        GpsFix,
        DifferentialGpsFix,
        PpsFix,
        RealTimeKinematic,
        FloatRealTimeKinematic,
        Estimated,
        ManualInputMode,
        SimulationMode
    }

    public enum RaptorAntennaCommunicationModeEnum
    {
        Normal = 0,
        OneChannelOnly = 1
    }

    public enum SideEnum
    {
        None = 0,
        Left = 1,
        Right = 2
    }

    public enum SuccessEnum
    {
        Ok = 0,
        Warning = 1,
        Error = 2,
        OkButEmpty = 3,
        NotAllPropertiesCouldBeRead = 4
    }

    public enum TestModeEnum
    {
        None = 0,
        Other = 1,
        VirtualArrayAndStartMeasure = 2,
        PerformCommand = 3
    }

    public enum UnitSystemEnum
    {
        Metric = 0,
        Imperial = 1
    }

    public class ArraySizeProperty
    {
        public readonly double Width;
        public readonly PointD LowerLeftCornerPositionFromCoordinateCenter;
        public double BearingFromCenterToLowerLeftCornerInAngularDegrees;
        public readonly double Ydisplacement;

        public ArraySizeProperty(double width, double yDisplacement, PointD lowerLeftCornerPositionFromCoordinateCenter)
        {
            this.Width = width;
            this.LowerLeftCornerPositionFromCoordinateCenter = lowerLeftCornerPositionFromCoordinateCenter;
            this.Ydisplacement = yDisplacement;
            // Y is negated before Atan2, and the result is converted to degrees in -180..180. For
            // example, a corner at (1, -1) gives atan2(1, 1) = 45, and a corner at (1, 1) gives
            // -45.
            BearingFromCenterToLowerLeftCornerInAngularDegrees =
                (Math.Atan2(-LowerLeftCornerPositionFromCoordinateCenter.Y,
                    LowerLeftCornerPositionFromCoordinateCenter.X) * 180.0 / Math.PI);
        }
    }

    public interface IMessageInterpretator<T>
    {
        /// <summary>
        /// Receives the sender's endpoint with the raw bytes and reports a problem through the
        /// error out parameter.
        /// </summary>
        T InterpretMessage(System.Net.IPEndPoint fromIp, byte[] data, out string error);
    }

    /// <summary>
    /// SerialPortCommunication implements this; its SendData writes the string to the serial port
    /// when the port is open.
    /// </summary>
    public interface IMessageSender
    {
        void SendData(string data);
    }

}
