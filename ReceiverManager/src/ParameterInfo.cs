/*
 * Plain data holders: a named parameter with a byte buffer, and a u-blox message carrying its
 * type, NMEA text, class and message IDs, a result and a result callback.
 */
using System;

namespace ReceiverManager
{
    public class ParameterInfo
    {
        public byte[] Value;
        public string Name;
        public bool InputParameter;
        public bool IsOptional;

        public bool IsRaptorParameter = true;
        public bool IsDualParameter = true;

        /// <summary>
        /// A length of 0, the default, gives a 4-byte Value. Any other length is used as given, and
        /// a negative one makes the array allocation throw.
        /// </summary>
        public ParameterInfo(string name, int length = 0)
        {
            if (length == 0)
                this.Value = new byte[4];
            else
                this.Value = new byte[length];
            this.Name = name;
        }
    }

    public class UbloxMessage
    {

        public UbloxMessageTypeEnum UbloxMessageType;

        public NmeaSentenceFormatterEnum NmeaSentenceFormatter;
        public string Nmea;

        public byte ClassId;
        public byte MessageId;
        public object UbloxMessageResult;

        public Action<object> ResultReceivedCallback;
    }
}
