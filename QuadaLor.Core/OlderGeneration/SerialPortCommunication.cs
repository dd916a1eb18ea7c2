/*
 * A text link over a serial port, plus the settings that describe it. OpenSerialPort closes any
 * earlier port, applies a SerialPortSettings to a fresh SerialPort and opens it with the receive
 * handler attached. Incoming characters collect in receivedUncompleteData. With UsePreprocessing
 * on, they are split at Delimiter, so SerialDataReceivedEvent gets one call per complete piece, or
 * the whole text once it reaches MaximumDataLength. With it off, each raw chunk is passed on.
 * canReceiveData lets CloseComPort stop delivery from a handler still running on the port's event
 * thread.
 */
using System;
using System.IO.Ports;

namespace QuadaLor.Core
{
    public class SerialPortCommunication : IMessageSender
    {
        public string Delimiter = "\r\n";

        public int MaximumDataLength = 1024;

        public bool UsePreprocessing = true;

        private bool canReceiveData = true;

        /// <summary>
        /// Holds characters received but not yet delivered. It is null after a reset or an
        /// over-length flush, and C# string concatenation treats that null as empty.
        /// </summary>
        private string receivedUncompleteData;

        private SerialPort serialPort;

        public event Action<string> SerialDataReceivedEvent;

        public bool IsSerialPortOpen
        {
            get { return this.serialPort != null && this.serialPort.IsOpen; }
        }

        /// <summary>
        /// Only an open port is detached and closed, but the reference is dropped in every case.
        /// The flag goes false first, so a handler that is already running stops delivering.
        /// </summary>
        public void CloseComPort()
        {
            if (this.serialPort != null && this.serialPort.IsOpen)
            {
                this.canReceiveData = false;
                this.serialPort.DataReceived -= this.SerialPort_DataReceived;
                this.serialPort.Close();
            }

            this.serialPort = null;
        }

        public bool OpenSerialPort(SerialPortSettings settings, out string error)
        {
            error = null;
            // The close sets serialPort to null, so a new SerialPort is always created below. Null
            // settings only close the port and return true.
            this.CloseComPort();
            this.receivedUncompleteData = null;
            if (settings != null)
            {
                if (this.serialPort == null)
                {
                    this.serialPort = new SerialPort();
                }

                this.serialPort.DataBits = settings.DataBits;
                this.serialPort.BaudRate = settings.BaudRate;
                this.serialPort.Parity = settings.Parity;
                this.serialPort.PortName = settings.ComPortName;
                this.serialPort.StopBits = settings.StopBits;
                this.OpenComPort(out error);
            }

            return string.IsNullOrEmpty(error);
        }

        public void SendData(string data)
        {
            if (this.serialPort.IsOpen)
            {
                this.serialPort.Write(data);
            }
        }

        private bool OpenComPort(out string error)
        {
            error = null;
            try
            {
                if (this.serialPort != null)
                {
                    this.canReceiveData = true;
                    // The handler is attached before Open, so it is in place for the first data.
                    // If Open throws, error gets PortName:message; OpenSerialPort checks that
                    // string rather than this return value.
                    this.serialPort.DataReceived += this.SerialPort_DataReceived;
                    this.serialPort.Open();
                }
            }
            catch (Exception e)
            {
                error = string.Format("{0}:{1}", this.serialPort.PortName, e.Message);
            }

            return string.IsNullOrEmpty(error);
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the thread SerialPort uses for its events, and only for character data when
            // someone is subscribed.
            if (e.EventType == SerialData.Chars && this.SerialDataReceivedEvent != null)
            {
                string receivedData;
                try
                {
                    receivedData = ((SerialPort)sender).ReadExisting();
                }
                catch (InvalidOperationException)
                {
                    // The port was closed before or while this handler ran.
                    return;
                }
                this.receivedUncompleteData += receivedData;

                int endPosition = -1;
                // Example with the default delimiter: pending text A\r\nB\r\nC delivers A, then B.
                // C stays pending because it is shorter than MaximumDataLength and has no
                // delimiter.
                do
                {
                    if (this.UsePreprocessing)
                    {
                        endPosition = this.receivedUncompleteData.IndexOf(this.Delimiter);
                        if (endPosition >= 0)
                        {
                            receivedData = this.receivedUncompleteData.Substring(0, endPosition);
                            this.receivedUncompleteData =
                                this.receivedUncompleteData.Substring(endPosition + this.Delimiter.Length);
                        }
                        else if (this.receivedUncompleteData.Length >= this.MaximumDataLength)
                        {
                            // There is no delimiter yet, but the text has reached
                            // MaximumDataLength, so it is delivered whole and the pending text is
                            // reset.
                            receivedData = this.receivedUncompleteData;
                            this.receivedUncompleteData = null;
                        }
                        else
                        {
                            receivedData = null;
                        }
                    }
                    else
                    {
                        // Without preprocessing, the chunk just read is delivered as it is and
                        // nothing is kept. endPosition stays -1, so the loop runs once.
                        this.receivedUncompleteData = null;
                    }

                    if (receivedData != null && this.canReceiveData)
                    {
                        this.SerialDataReceivedEvent.Invoke(receivedData);
                    }
                } while (endPosition >= 0 && this.canReceiveData);
            }
        }
    }

    public class SerialPortSettings
    {
        public int BaudRate = 115200;

        public string ComPortName;

        public int DataBits = 8;

        public Parity Parity;

        public StopBits StopBits = StopBits.One;

        public SerialPortSettings()
        {
            this.ComPortName = "COM1";
            this.BaudRate = 115200;
        }

        public SerialPortSettings(string comPortName, int baudRate)
        {
            this.ComPortName = comPortName;
            this.BaudRate = baudRate;
        }

        public string SettingsAsString
        {
            // Five fields separated by semicolons; the defaults give COM1;115200;8;One;None.
            get { return $"{ComPortName};{BaudRate};{DataBits};{StopBits};{Parity}"; }
            set
            {
                if (value != null && value.Length > 0)
                {
                    string[] parts = value.Split(';');
                    // Input without exactly five parts is ignored. A part that fails to parse sets
                    // its field to 0 or the enum's zero value, because TryParse writes its out
                    // argument on failure.
                    if (parts.Length == 5)
                    {
                        ComPortName = parts[0];
                        int.TryParse(parts[1], out BaudRate);
                        int.TryParse(parts[2], out DataBits);
                        Enum.TryParse(parts[3], out StopBits);
                        Enum.TryParse(parts[4], out Parity);
                    }
                }
            }
        }

        public bool EqualsTo(SerialPortSettings obj2)
        {
            if (obj2 == null)
            {
                return false;
            }

            // The port name is compared with string ==, which is ordinal and case-sensitive, so
            // com1 and COM1 differ.
            return (this.ComPortName == obj2.ComPortName) && (this.BaudRate == obj2.BaudRate) &&
                   (this.DataBits == obj2.DataBits) && (this.Parity == obj2.Parity) && (this.StopBits == obj2.StopBits);
        }

        public SerialPortSettings Clone()
        {
            // The default constructor first sets COM1 and 115200, then the initializer overwrites
            // every field with this instance's values.
            return new SerialPortSettings
            {
                BaudRate = this.BaudRate,
                ComPortName = this.ComPortName,
                DataBits = this.DataBits,
                Parity = this.Parity,
                StopBits = this.StopBits
            };
        }
    }
}
