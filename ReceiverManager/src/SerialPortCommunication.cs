/*
 * Wraps a serial port so callers can open it with given settings, write strings to it, and receive
 * incoming text split into delimiter-terminated messages through SerialDataReceivedEvent.
 * OpenSerialPort closes any earlier port and clears the partial-message buffer, builds and
 * configures a new SerialPort, then hands off to OpenComPort. OpenComPort checks that the port
 * name exists, attaches the receive handler and opens the port. The handler appends each read to
 * the shared buffer and loops, raising one event per complete message. CloseComPort clears
 * canReceiveData and detaches the handler before closing, so a running receive loop stops
 * emitting.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using QuadaLor.Core;
using RaptorData;

// ReSharper disable IdentifierTypo
// ReSharper disable once CheckNamespace
namespace ReceiverManager
{
    public class SerialPortCommunication : IMessageSender
    {
        #region Properties

        /// <summary>
        /// Display names for the stop-bit settings, keyed by the settings enum; only None, One and
        /// Two have entries.
        /// </summary>
        public static Dictionary<SerialPortSettings.StopBitsEnum, string> StopBitsName =
            new Dictionary<SerialPortSettings.StopBitsEnum, string>()
            {
                {SerialPortSettings.StopBitsEnum.None, "None"},
                {SerialPortSettings.StopBitsEnum.One, "One"},
                {SerialPortSettings.StopBitsEnum.Two, "Two"},
            };

        /// <summary>
        /// Буфер темповых данных
        /// </summary>
        private string receivedUncompleteData;

        /// <summary>
        /// Read by the receive loop on every pass; OpenComPort sets it true before attaching the
        /// handler, and CloseComPort clears it.
        /// </summary>
        private bool canReceiveData = true;

        /// <summary>
        /// Обработчик данных для внешнего мира
        /// </summary>
        public event Action<string> SerialDataReceivedEvent;

        private SerialPort serialPort;

        /// <summary>
        /// Runs once per type, before first use; the called method has an empty body.
        /// </summary>
        static SerialPortCommunication()
        {
            MonitorDeviceChanges();
        }

        public bool IsSerialPortOpen
        {
            get { return serialPort != null && serialPort.IsOpen; }
        }

        #endregion

        /// <summary>
        /// The field is nulled even when the port was already closed, so IsSerialPortOpen reports
        /// false and the next open builds a fresh SerialPort.
        /// </summary>
        public void CloseComPort()
        {
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                {
                    canReceiveData = false;
                    serialPort.DataReceived -= SerialPort_DataReceived;
                    serialPort.Close();
                }
            }

            serialPort = null;
        }

        /// <summary>
        /// Открывает последовательный порт с заданными настройками
        /// </summary>
        /// <param name="settings">Настройки порта</param>
        public bool OpenSerialPort(SerialPortSettings settings, out string error)
        {
            error = null;
            // Because CloseComPort nulls the field, the check below always creates a new instance.
            // Resetting the buffer keeps a partial message from the previous session from being
            // prefixed to new data.
            CloseComPort();
            receivedUncompleteData = null;
            try
            {
                if ((Constants.DebugLogLevel & DebugLoggingLevelsEnum.SerialData) != DebugLoggingLevelsEnum.None)
                    Logger.WriteLog(LogLevelEnum.Info,
                        $"Opening com port communications:{(settings == null ? "none" : settings.ToString())}");
                // With null settings nothing is opened, error stays null and the method returns
                // true.
                if (settings != null)
                {
                    if (serialPort == null)
                    {
                        serialPort = new SerialPort();
                    }

                    serialPort.DataBits = settings.DataBits;
                    serialPort.BaudRate = settings.BaudRate;
                    // Parity and stop bits are cast by numeric value, so the settings enums'
                    // underlying numbers pick the System.IO.Ports members.
                    serialPort.Parity = (System.IO.Ports.Parity)settings.Parity;
                    serialPort.PortName = settings.ComPortName;
                    serialPort.StopBits = (System.IO.Ports.StopBits)settings.StopBits;
                    // Only the error text matters here; the caller's result comes from whether
                    // error is empty.
                    OpenComPort(out error);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the property setters above, such as an out-of-range baud rate,
                // end up here.
                error = MessageStringResource.Error_ErrorOpeningComPort_Text +" : "+ e.Message;
                Logger.WriteLog(LogLevelEnum.Error,
                    MessageStringResource.Error_ErrorOpeningComPort_Text+ ":" + e.Message,
                    e);
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// When the port is closed or missing, the data is dropped without any error.
        /// </summary>
        public void SendData(string data)
        {
            if (serialPort != null && serialPort.IsOpen)
            {
                serialPort.Write(data);
            }
        }

        /// <summary>
        /// Разделитель
        /// </summary>
        public string Delimiter = "\r\n";

        /// <summary>
        /// Максимальная длина данных
        /// </summary>
        public int MaximumDataLength=1024;

        /// <summary>
        /// When false, each chunk read is passed on exactly as received, with no delimiter
        /// splitting.
        /// </summary>
        public bool UsePreprocessing = true;

        private static void MonitorDeviceChanges()
        {
        }
        private bool OpenComPort(out string error)
        {
            error = null;

            try
            {
                if (serialPort != null)
                {
                    // Checking the installed port names yields a readable "does not exist" error
                    // instead of an exception from Open.
                    if (SerialPort.GetPortNames().Contains(serialPort.PortName))
                    {
                        canReceiveData = true;
                        serialPort.DataReceived += SerialPort_DataReceived;

                        serialPort.Open();
                    }
                    else
                    {
                        error = serialPort.PortName + " does not exist";
                    }
                }
            }
            catch (Exception ex)
            {
                error = $"{serialPort.PortName}:{ex.Message}";
            }

            return string.IsNullOrEmpty(error);
        }

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if ((Constants.DebugLogLevel & DebugLoggingLevelsEnum.SerialData) != DebugLoggingLevelsEnum.None)
                Logger.WriteLog(LogLevelEnum.Info,
                    $"Received serial data or type:{e.EventType}");
            // Eof events are ignored. With no subscribers nothing is read, so the data stays in
            // the port's buffer.
            if (e.EventType == SerialData.Chars && SerialDataReceivedEvent != null)
            {
                string readExisting;
                try
                {
                    readExisting = ((SerialPort)sender).ReadExisting();
                }
                catch (InvalidOperationException)
                {
                    // The port was closed before or while this handler ran.
                    return;
                }

                // Concatenating onto a null buffer yields just the new text.
                receivedUncompleteData += readExisting;
                int index = -1;
                // Example with a CRLF delimiter: the buffer "A\r\nB\r\nC" emits "A", then "B". On
                // the third pass IndexOf returns -1, so "C" is kept and the loop ends.
                do
                {
                    if (UsePreprocessing)
                    {
                        index = receivedUncompleteData.IndexOf(Delimiter);

                        if (index >= 0)
                        {
                            readExisting = receivedUncompleteData.Substring(0, index);
                            receivedUncompleteData = receivedUncompleteData.Substring(index+Delimiter.Length);
                        }
                        else if (receivedUncompleteData.Length >= MaximumDataLength)
                        {
                            // With no delimiter and at least MaximumDataLength characters
                            // buffered, the whole buffer is emitted as one message; index stays
                            // -1, so the loop ends.
                            readExisting = receivedUncompleteData;
                            receivedUncompleteData = null;
                        }
                        else
                        {
                            readExisting = null;
                        }
                    }
                    else
                    {
                        // readExisting still holds the raw chunk; index is -1, so the loop body
                        // runs once.
                        receivedUncompleteData = null;
                    }

                    // canReceiveData is rechecked on each pass, so a close during the loop stops
                    // further events.
                    if (readExisting != null&&canReceiveData)
                    {
                        SerialDataReceivedEvent.Invoke(readExisting);
                    }
                } while (index >= 0 && canReceiveData);
            }
        }
    }
}
