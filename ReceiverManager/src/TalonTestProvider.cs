using System;
using System.Net;
using System.Text;
using System.Text.Json.Serialization;
using QuadaLor.Core;
using RaptorData;

namespace ReceiverManager
{
    /// <summary>
    /// Both delegates must be assigned before any command method is called; the constructor sets
    /// only PacketTemplate. Every command goes to one fixed endpoint.
    /// </summary>
    public class TalonTestProvider
    {
        #region Properties

        /// <summary>
        /// Пакеты отправляемый
        /// </summary>
        internal Func<byte[], IPEndPoint, CommandEnum, ResultStatus> _sendPacketMethod;

        internal Func<ushort, uint[], byte[]> _createPacketMethod;

        public byte[] PacketTemplate;

        private readonly IPEndPoint _endPoint = new IPEndPoint(IPAddress.Parse(NetworkAddressSettings.RequiredIpAddressForRaptor), Constants.DefaultEthernetPort);

        #endregion

        #region constructors

        /// <summary>
        /// Создание описания тестового провайдера Talon
        /// </summary>
        /// <param name="packetTemplate">Массив байт, шаблон для пакета</param>
        internal TalonTestProvider(byte[] packetTemplate)
        {
            PacketTemplate = packetTemplate;
        }

        #endregion

        #region methods

        /// <summary>
        /// Установка TestMode
        /// </summary>
        /// <param name="testMode">TestMode</param>
        /// <param name="parameters">Параметры</param>
        /// <param name="error">Сообщение при проблемах</param>
        /// <returns>Истина если все впорядке. Если ложь- необходимо проверить error</returns>
        public bool SetTestMode(TestModeEnum testMode, uint[] parameters, out string error)
        {
            error = null;
            // Slot 0 holds the test mode and the caller's parameters are shifted up by one, so the
            // mode always leads the payload. A null parameters array throws here.
            var uintList = new uint[parameters.Length + 1];
            Array.Copy(parameters, 0, uintList, 1, parameters.Length);
            uintList[0] = (uint) testMode;

            var o = _createPacketMethod((ushort) CommandEnum.Test_SetTestMode, uintList);

            _sendPacketMethod(o, _endPoint, CommandEnum.Test_SetTestMode);

            // error is only ever set to null above, so this returns true unless an exception is
            // thrown. The ResultStatus from _sendPacketMethod is not looked at.
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Сброс измерений
        /// </summary>
        /// <param name="error">Сообщение об ошибке</param>
        /// <returns></returns>
        public bool ResetMeasure(out string error)
        {
            error = null;
            var o = _createPacketMethod((ushort) CommandEnum.Test_Reset, null);
            _sendPacketMethod(o, _endPoint, CommandEnum.Test_Reset);
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Посчитать контрольную сумму для NMEA строки
        /// </summary>
        /// <param name="nmea">NMEA строка</param>
        /// <returns></returns>
        public static byte CalculateNmeaChecksum(string nmea)
        {
            return GpsManager.CalculateChecksum(nmea);
        }

        public bool StopMeasure(uint traces, int channels, out string error)
        {
            error = null;

            var o = _createPacketMethod((ushort) CommandEnum.Test_StopMeasure, null);
            // BitConverter uses the machine's byte order. Unlike the NMEA length field, this value
            // is not swapped.
            var t = BitConverter.GetBytes(traces);
            for (int i = 0; i < channels; i++)
            {
                // Writes the trace count once per channel into 4-byte slots starting at offset 26
                // (22 + 4). For example, 3 channels fill bytes 26..37. The packet from
                // _createPacketMethod must be long enough for channels * 4 bytes past offset 26,
                // or Array.Copy throws.
                Array.Copy(t, 0, o, 22 + i * 4 + 4, t.Length);
            }

            _sendPacketMethod(o, _endPoint, CommandEnum.Test_StopMeasure);
            return string.IsNullOrEmpty(error);
        }

        public bool SendCommand(CommandEnum command, byte frameType, out string error)
        {
            error = null;
            var bytes = _createPacketMethod((ushort)command, null);
            // Byte 16 of the created packet carries the frame type and overrides whatever the
            // template put there.
            bytes[16] = frameType;
            _sendPacketMethod(bytes, _endPoint, command);

            return string.IsNullOrEmpty(error);
        }
        #endregion

        #region MyRegion
        public bool SendNmeaString(string nmea, out string error)
        {
            error = null;
            var bytes = _createPacketMethod((ushort) CommandEnum.Test_SendNmea, null);            
            var b1 = Encoding.UTF8.GetBytes(nmea);
            // The UTF-8 bytes of the sentence go in from offset 38. Encoded text longer than the
            // packet beyond offset 38 makes Array.Copy throw.
            Array.Copy(b1, 0, bytes, 38, b1.Length);
            // The encoded length is swapped by ByteOrderManager before being written at offset 34,
            // ahead of the sentence, where the GPS information frames carry it.
            Array.Copy(BitConverter.GetBytes(ByteOrderManager.Swap((ushort)b1.Length)), 0, bytes, 34, 2);
            _sendPacketMethod(bytes,_endPoint, CommandEnum.Test_SendNmea);
            return string.IsNullOrEmpty(error);
        }

        public static double[] OffsetGeoCoordinates(double latitude, double longitude, double meters, double bearing)
        {
            // Bearing is reduced with % 360, so 450 becomes 90. A negative bearing stays negative,
            // for example -30 % 360 is -30.
            return CoreCoordinateService.OffsetGeoPoint(latitude, longitude, meters, bearing % 360);
        }

        #endregion
    }

    /// <summary>
    /// Дебажная информация
    /// </summary>
    public class TraceDebugInfo
    {
        public TraceDebugInfo()
        {
            
        }
        public TraceDebugInfo(IChannelData channel, short[] trace, IReceiverInfo receiverInfo)
        {
            // TraceData gets its own copy, so later changes to the caller's trace buffer do not
            // reach this object.
            TraceData = new short[trace.Length];
            Array.Copy(trace, TraceData, trace.Length);
            // These casts throw InvalidCastException if the channel or receiver info is a
            // different implementation of its interface.
            ChannelData = (ChannelData)channel;
            ReceiverInfo = (ReceiverInfo)receiverInfo;
        }

        /// <summary>
        /// Информация о канале
        /// </summary>
        [JsonIgnore]
        public ChannelData ChannelData { get; set; }

        /// <summary>
        /// Данные трейса
        /// </summary>
        public short[] TraceData { get; set; }

        /// <summary>
        /// Информация о ресивере
        /// </summary>
        [JsonIgnore]
        public ReceiverInfo ReceiverInfo { get; set; }


    }
}
