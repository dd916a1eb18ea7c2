/*
 * Serial port parameters (port name, baud rate, data bits, stop bits and parity) whose setters
 * raise SerialSettingsChanged only when a value really changes and events are enabled. The
 * settings can also be written and read as one semicolon-separated string, compared with EqualsTo,
 * and copied with Clone.
 */
using System;

namespace QuadaLor.Core
{
    public class SerialPortSettings
    {
        public enum StopBitsEnum
        {
            None,
            One,
            Two
        }
        public enum ParityEnum
        {
            None,
            Odd,
            Even,
            Mark
        }

        public event EventHandler SerialSettingsChanged;
        private int baudRate = 115200;
        private string comPortName;
        private int dataBits = 8;
        /// <summary>
        /// Set only by the first constructor; the other constructor keeps the true initializer.
        /// </summary>
        private readonly bool EnableEvents = true;
        private ParityEnum parity;
        private StopBitsEnum stopBits = StopBitsEnum.One;

        /// <summary>
        /// Runs through the property setters, but no handler can be attached yet, so no event
        /// reaches anyone; 115200 also matches the field default and would raise nothing anyway.
        /// </summary>
        public SerialPortSettings(bool enableEvents=true)
        {
            EnableEvents = enableEvents;
            ComPortName = "COM1";
            BaudRate = 115200;
        }
        public SerialPortSettings(string comPortName, int baudRate)
        {
            ComPortName = comPortName;
            BaudRate = baudRate;
        }
        public string ComPortName
        {
            get => comPortName;

            set
            {
                if (comPortName != value)
                {
                    comPortName = value;
                    RaiseChangedEvent();
                }
            }
        }
        public int BaudRate
        {
            get => baudRate;

            set
            {
                if (baudRate != value)
                {
                    baudRate = value;
                    RaiseChangedEvent();
                }
            }
        }
        public int DataBits
        {
            get => dataBits;

            set
            {
                if (dataBits != value)
                {
                    dataBits = value;
                    RaiseChangedEvent();
                }
            }
        }
        public StopBitsEnum StopBits
        {
            get => stopBits;
            set
            {
                if (stopBits != value)
                {
                    stopBits = value;
                    RaiseChangedEvent();
                }
            }
        }
        public ParityEnum Parity
        {
            get => parity;

            set
            {
                if (parity != value)
                {
                    parity = value;
                    RaiseChangedEvent();
                }
            }
        }

        /// <summary>
        /// The format is ComPortName;BaudRate;DataBits;StopBits;Parity, for example
        /// COM1;115200;8;One;None. The setter accepts exactly five parts and writes the fields
        /// directly, so no change event is raised. A part that fails to parse leaves 0 or the None
        /// member, because TryParse writes its out argument either way.
        /// </summary>
        public string SettingsAsString
        {
            get => $"{ComPortName};{BaudRate};{DataBits};{StopBits};{Parity}";
            set
            {
                if (value != null && value.Length > 0)
                {
                    string[] portdata = value.Split(';');
                    if (portdata.Length == 5)
                    {
                        comPortName = portdata[0];
                        int.TryParse(portdata[1], out baudRate);
                        int.TryParse(portdata[2], out dataBits);
                        Enum.TryParse(portdata[3], out stopBits);
                        Enum.TryParse(portdata[4], out parity);
                    }
                }

            }
        }

        /// <summary>
        /// Compares the five settings by value; a null argument gives false.
        /// </summary>
        public bool EqualsTo(SerialPortSettings obj2)
        {
            if (obj2 == null)
            {
                return false;
            }
            return ComPortName == obj2.ComPortName && BaudRate == obj2.BaudRate && DataBits == obj2.DataBits &&
                   Parity == obj2.Parity && StopBits == obj2.StopBits;

        }
        /// <summary>
        /// Built with events disabled, so neither the initializers nor later changes on the copy
        /// raise an event, and the copy starts with no subscribers.
        /// </summary>
        public SerialPortSettings Clone()
        {
            return new SerialPortSettings(false)
            {
                BaudRate = this.BaudRate,
                ComPortName = this.ComPortName,
                DataBits = this.DataBits,
                Parity = this.Parity,
                StopBits = this.StopBits
            };
        }

        public override string ToString()
        {
            return $"{GetType()} - {comPortName}. Baud:{baudRate}, Stop:{stopBits}, Parity:{parity}, Databite:{dataBits}";
        }

        private void RaiseChangedEvent()
        {
            if (EnableEvents)
            {
                // Sends null as the EventArgs, so handlers cannot use e.
                SerialSettingsChanged?.Invoke(this, null);
            }
        }
    }
}
