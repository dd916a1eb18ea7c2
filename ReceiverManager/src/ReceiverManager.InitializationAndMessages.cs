/*
 * Sets up a newly connected radar receiver once and decodes each datagram passed in from
 * receivers. InitializeReceiver scans and takes the first detected receiver. It checks the
 * requested type and the firmware, then switches keep-alive checks off and runs a numbered
 * sequence of commands: serial, ADC channel, type, GPS or master role, frequency, save to flash.
 * It stops once a step leaves an error and reports progress through a callback. InterpretMessage
 * recognises two header layouts and routes newer-layout packets by message class to answer,
 * measurement, GPS relay and keep-alive handling. It matches command answers against _sentPackets
 * under _mutexAnswers before handing them to ProcessAnswer, and keep-alives from a master receiver
 * update wheel, tick and battery state in the shared project.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using RaptorData;
using QuadaLor.Core;
using QuadaLor.Core.NET;

namespace ReceiverManager
{
    /// <summary>
    /// Class for managing scaning and keeping alive the connection to radar receivers.
    /// For now I recommend that there is only one instance of the class inside the application and it remains alive throughout the whole lifecycle of the application. 
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, QuadaLor.Core.NET.IFirmwareCheckerService
    {


        /// <summary>
        /// Initialize a receiver to default settings.
        /// </summary>
        /// <param name="serialNumberToAssign">Serial number which will be assigned to the detected receiver.</param>
        /// <param name="receiverTypeToAssign">Receiver type to assign to the receiver.</param>
        /// <param name="token">Cancellation token used for cancelling the scan.</param>
        /// <param name="callback">Information about progress is reported via this callback. First parameter is the message type and the second is the message text.</param>
        public async Task<ResultStatus> InitializeReceiver(CancellationToken token, int serialNumberToAssign, int receiverTypeToAssign, Action<int, string> callback)
        {
            // Message kinds passed as the first callback argument; the value 0 is used separately,
            // once, at the very end to signal that the run is over.
            const int infoMessage = 1;
            const int errorMessage = 2;
            const int successMessage = 3;

            // Starts as a no-error result. It is overwritten by each command step, so the value
            // returned is either a validation error or the result of the last command that ran.
            ResultStatus result = new ResultStatus((int)ErrorCodesCommonEnum.NoError, null);

            // The callback is invoked directly here and in the step loop, but through the
            // null-conditional form only on the closing paths.
            callback(infoMessage, "Start init. Scanning receivers...");
            RaptorData.ReceiverInfo initializedReceiver = null;
            // Address derived from the serial being assigned. After the serial is written in step
            // 1, the receiver is re-keyed and re-addressed to it.
            var workingIp = GetIpFromSerialNumber(serialNumberToAssign);

            // The scan is awaited before the list is read. The token is passed only to this call,
            // so the command steps below cannot be cancelled through it.
            await ScanAndWait(token);

            // Only the first entry is taken, so with several receivers connected the first one in
            // Receivers is the one initialized.
            if (ReceiverList.Count > 0)
                initializedReceiver = (Receivers[0] as RaptorData.ReceiverInfo);

            if (initializedReceiver != null)
            {
                // Step counter for the loop below: it runs 0 to 6, the increment at the end of the
                // loop moves it to 7, and the default case then sets it to -1 to end the loop.
                int step = 0;
                // Defaults for the requested type; their AntennaFrequencyInMHz is written in step
                // 6.
                var defaults = CoreService.GetDefaultsForReceiverType((uint)receiverTypeToAssign);
                bool ok = true;


                // A type of 0 or a type with no known defaults rejects the run before any command
                // is sent.
                if ((defaults == null) || (receiverTypeToAssign == 0))
                {
                    result.SetError(ErrorCodesCommonEnum.GenericError, "No receiver type selected!");
                    ok = false;
                }
                else if ((initializedReceiver.AntennaID > 0) && ((int)initializedReceiver.AntennaID != receiverTypeToAssign) && (CoreService.GetDefaultsForReceiverType(initializedReceiver.AntennaID) != null))
                {
                    result.SetError(ErrorCodesCommonEnum.GenericError, $"Connected receiver type differs from the selected type ({receiverTypeToAssign})!");
                    ok = false;
                }

                // The firmware check runs independently of the type checks above; failing any of
                // them leaves ok false, so no command is sent.
                if (initializedReceiver.FirmwareVersion < 1342177280u)
                {
                    result.SetError(ErrorCodesCommonEnum.GenericError, $"Connected receiver firmware is too old. Minimum firmware for this tool is {QuadaLor.Core.CoreService.GetFirmwareVersionAsFormattedText(initializedReceiver.FirmwareVersion, 1342177280u)}. Upgrade firmware and try again!");
                    ok = false;
                }

                if (ok)
                {
                    //First disable keepalive checks - otherwise receiver will be marked as disconnected
                    EnableKeepAliveChecks = false;

                    // The loop ends after the default case or as soon as a step leaves a non-empty
                    // Error in result, so later steps never run after a failed command.
                    while ((step != -1) && (string.IsNullOrEmpty(result.Error)))
                    {
                        switch (step)
                        {
                            case 0:
                                // Step 0 sends nothing; the loop just advances to step 1.
                                break;

                            case 1:
                                {
                                    callback(infoMessage, $"Setting receiver serial ({serialNumberToAssign}) to receiver");
                                    // Writes the serial and waits for the receiver's answer before
                                    // continuing.
                                    result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_SERIAL,
                                         payload: new uint[1] { (uint)serialNumberToAssign }, waitMode: AnswerWaitModeEnum.Wait);

                                    if (result.IsSuccess)
                                    {
                                        // The serial is encoded into the last two bytes of a
                                        // 4-byte MAC, high byte first; bytes 0 and 1 stay zero.
                                        // Example: serial 4660 (0x1234) gives {0, 0, 0x12, 0x34}.
                                        // Bits above 16 are dropped.
                                        byte[] mac = new byte[4];
                                        mac[2] = (byte)((serialNumberToAssign & 0xff00) >> 8);
                                        mac[3] = (byte)(serialNumberToAssign & 0x00ff);
                                        initializedReceiver.SetMac(mac);
                                        // Re-keys the receiver under its new address. This must
                                        // happen before the next assignment, because Remove uses
                                        // the old address still held in IpEndPoint. If the new
                                        // address is already a key, the entry is not moved.
                                        if (!_detectedReceivers.ContainsKey(workingIp))
                                        {
                                            _detectedReceivers.Add(workingIp, initializedReceiver);
                                            _detectedReceivers.Remove(initializedReceiver.IpEndPoint.Address);
                                        }
                                        // From here on, commands go to the address derived from
                                        // the serial.
                                        initializedReceiver.IpEndPoint.Address = workingIp;

                                        callback(successMessage, $"Receiver serial set successfully");
                                        // Model id is sent right after the serial. Its result
                                        // replaces the serial result, so a failure here ends the
                                        // loop even though serial success was already reported.
                                        result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID,
                                           payload: new uint[1] { initializedReceiver.AntennaNumber }, waitMode: AnswerWaitModeEnum.Wait);
                                    }
                                    else
                                        callback(errorMessage, $"Receiver serial failed to set: {result.Error}");
                                }
                                break;

                            case 2:
                                {
                                    // Step 2 always assigns ADC channel 1.
                                    callback(infoMessage, "Assign ADC channel to 1");

                                    result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL,
                                       payload: new uint[1] { 1 }, waitMode: AnswerWaitModeEnum.Wait);

                                    if (result.IsSuccess)
                                        callback(successMessage, $"Adc channel set successfully");
                                    else
                                        callback(errorMessage, $"Receiver ADC channel failed to set: {result.Error}");
                                }
                                break;

                            case 3:
                                {
                                    callback(infoMessage, $"Set receiver type to {receiverTypeToAssign}");

                                    // Step 3 writes the requested type id that was validated
                                    // above.
                                    result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_ID,
                                        payload: new uint[1] { (uint)receiverTypeToAssign }, waitMode: AnswerWaitModeEnum.Wait);

                                    if (result.IsSuccess)
                                        callback(successMessage, $"Receiver type set successfully");
                                    else
                                        callback(errorMessage, $"Receiver type failed to set: {result.Error}");
                                }
                                break;

                            case 4:
                                {
                                    /*Set internal GPS*/
                                    if (initializedReceiver.WheelConnector)
                                    {
                                        callback(infoMessage, $"Master antenna: Set receiver production line");

                                        // Receivers with a wheel connector are made master of the
                                        // production line instead of touching the internal GPS.
                                        int productionLine = ReceiverInfoProductionLine.GetProductionLineValue(ReceiverProductionLineEnum.Master);

                                        result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE,
                                            payload: new uint[1] { (uint)productionLine }, waitMode: AnswerWaitModeEnum.Wait);

                                        if (result.IsSuccess)
                                            callback(successMessage, $"Set to master successfully");
                                        else
                                            callback(errorMessage, $"Receiver failed to become a master: {result.Error}");

                                    }
                                    else
                                    {
                                        callback(infoMessage, $"Internal GPS turned off successfully");

                                        // Receivers without a wheel connector get their internal
                                        // GPS switched off.
                                        result = SetInternalGpsMode(initializedReceiver, false);

                                        if (result.IsSuccess)
                                            callback(successMessage, $"Internal GPS turned off successfully");
                                        else
                                            callback(errorMessage, $"Failed to turn off internal GPS: {result.Error}");
                                    }
                                }
                                break;

                            case 5:
                                {
                                    // Step 5 only checks firmware support. Both branches leave the
                                    // switch without sending a command, so the loop moves on to
                                    // step 6.
                                    if (!HasSupportedFirmwareForCommand(initializedReceiver, FirmwareSupportedFunctionEnum.WakeUpEnabledKeepAlive))
                                        break;
                                }
                                break;

                            case 6:
                                {
                                    // The payload is two values, 0 followed by the default
                                    // frequency in MHz for the requested type.
                                    result = PerformCommandWithParameters(initializedReceiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_FREQUENCY,
                                        payload: new uint[2] { 0, defaults.AntennaFrequencyInMHz }, waitMode: AnswerWaitModeEnum.Wait);

                                    if (result.IsSuccess)
                                        callback(successMessage, $"Antenna frequency info set to {defaults.AntennaFrequencyInMHz}");
                                    else
                                        callback(errorMessage, $"Failed to set antenna freuqncy info: {result.Error}");

                                    if (result.IsSuccess)
                                    {
                                        callback(infoMessage, "Saving configuration");
                                        // Parameters are saved to flash only if the frequency step
                                        // succeeded. A failure before this point leaves earlier
                                        // changes unsaved by this method.
                                        result = PerformCommand(initializedReceiver, CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH);

                                        if (result.IsSuccess)
                                        {
                                            callback(successMessage, $"Receiver initialization completed");
                                            // The two assignments run in this order; the state
                                            // left afterwards is WaitForUserAction.
                                            StateForScanning = StateForScanningEnum.RestartScanning;
                                            StateForScanning = StateForScanningEnum.WaitForUserAction;
                                        }
                                        else
                                            callback(errorMessage, $"Failed to save settings: {result.Error}");
                                    }
                                }
                                break;

                            default:
                                // Reached at step 7, after step 6 has run.
                                step = -1;
                                break;
                        }

                        // Skipping the increment after the default case keeps step at -1, which
                        // ends the loop.
                        if (step != -1)
                            step++;
                    }

                    //Enable keeping alive
                    EnableKeepAliveChecks = true;
                }
                else
                    callback?.Invoke(errorMessage, $"{result.Error}. No initialization done!");
            }
            else
                callback?.Invoke(errorMessage, "Initialization ended with error: No receivers detected.");

            // Closing signal of type 0 with empty text, sent on every path, including validation
            // failures and the case where no receiver was found.
            callback?.Invoke(0, string.Empty);

            // Callers get the same error text that was reported through the callback.
            return result;
        }


        /// <summary>
        /// Entry point for raw packets. It detects the header layout, dispatches newer-layout
        /// packets by class, and then handles older-layout frame types (command answers, test mode)
        /// in a second switch. Any exception is logged and swallowed, so the method never throws to
        /// its caller.
        /// </summary>
        public void InterpretMessage(IPEndPoint fromIp, byte[] data)
        {
            // receivedPacketId is filled from the header only on the older layout; the answer
            // branch later reads it again from offset 18.
            ushort receivedPacketId, packetLengthBytes;
            // Stays 0 for unknown headers, so neither switch does anything for such packets.
            byte packetVersion = 0;

            try
            {
                // Packets shorter than 8 bytes are ignored. Reads at higher offsets on short
                // packets throw and end in the catch below.
                if ((data != null) && (data.Length >= 8))
                {
                    // Only the older layout (and the GGA branch) sets type; newer-layout packets
                    // handled by class keep the default value.
                    FrameTypeEnum type = default;


                    // Newer layout is recognised by its first two bytes alone, without reading the
                    // rest of the header.
                    if ((data[0] == 0xA1) && (data[1] == 0x72))
                        packetVersion = 2;
                    else
                    {
                        // Older layout needs both the protocol id 0x5555 and the packet id 0x5502
                        // at bytes 0 and 2.
                        var receivedProtocolId = ByteOrderManager.ToUshort(data, 0);
                        receivedPacketId = ByteOrderManager.ToUshort(data, 2);
                        if ((receivedProtocolId == 0x5555) && (receivedPacketId == 0x5502))
                            packetVersion = 1;

                        // Logging happens only for packets that do not carry the newer header.
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.Ethernet))
                            _logger.WriteLog(LogLevelEnum.Info, $"Received packet with packet ID {receivedPacketId} and protocol ID {receivedProtocolId}. Packet version:{packetVersion}");
                    }


                    switch (packetVersion)
                    {
                        case 1:
                            // On the older layout, the frame type sits at byte 16.
                            type = (FrameTypeEnum)data[16];
                            break;

                        case 2:
                            // Byte 4 holds the message class on the newer layout.
                            var messageClass = data[4];

                            switch (messageClass)
                            {
                                // Command, Response and any unrecognised class share this branch
                                // and go to ProcessAnswerNewStructure.
                                case (byte)PacketMessageClassEnum.Command:
                                case (byte)PacketMessageClassEnum.Response:
                                default:
                                    // While timeoutForDebug is set, answers are dropped by
                                    // returning before any further handling.
                                    if (timeoutForDebug)
                                        return;

                                    ProcessAnswerNewStructure(fromIp, messageClass, data);
                                    break;

                                case (byte)PacketMessageClassEnum.Measurement:
                                    // Measurement packets are passed on with the sender address
                                    // only, without the port.
                                    ProcessMeasurementPacketNewStructure(fromIp.Address, data);
                                    break;

                                case (byte)PacketMessageClassEnum.Notification:
                                    // The class byte forms the high byte and byte 5 the low byte
                                    // of the command code; for illustration, class 0x0A with id
                                    // 0x01 would give 0x0A01.
                                    CommandWithGroupsEnum command = (CommandWithGroupsEnum)((messageClass << 8) + data[5]);
                                    // Declared payload length from bytes 6 and 7, used to size the
                                    // GPS payload reads below.
                                    packetLengthBytes = ByteOrderManager.ToUshort(data, 6);
                                    switch (command)
                                    {
                                        case CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_INTERNAL_GPS:
                                            //Information received from internal GPS
                                            var ubloxResult = UbloxHandler.InterpretMessage(data, 12, packetLengthBytes + 8 - 1);
                                            if (ubloxResult.IsSuccess)
                                            {
                                                UbloxMessage ubloxMessage = ubloxResult.ReturnValue;
                                                // Stays null unless an Ack, Nack or GnssConfig
                                                // matches a pending entry, so the callbacks below
                                                // run only for messages someone registered for.
                                                AwaitedAutomatedMessageInfo awaitedMessageProcessInfo = null;

                                                // A successful result can still carry no message, in
                                                // which case nothing is done.
                                                if (ubloxMessage != null)
                                                {
                                                    switch (ubloxMessage.UbloxMessageType)
                                                    {
                                                        case UbloxMessageTypeEnum.Nmea:
                                                            // Only GGA sentences feed the satellite count; other
                                                            // NMEA sentences from a known receiver trigger
                                                            // SetInternalGpsMode instead.
                                                            if (ubloxMessage.NmeaSentenceFormatter == NmeaSentenceFormatterEnum.GGA)
                                                            {
                                                                //Calculate satellite count from the NMEA-message
                                                                var satelliteResult = GpsManager.GetNumberOfSatellitesFromNmea(ubloxMessage.Nmea, true);

                                                                // Warnings log the raw sentence, and only sentences
                                                                // that are not warnings go into the NMEA log buffer.
                                                                if (satelliteResult.IsWarning)
                                                                    _logger.WriteLog(LogLevelEnum.Warning, $"Incoming internal GPS NMEA string could not be interpreted. Received string:{ubloxMessage.Nmea}");
                                                                else
                                                                    GpsManager.AddInternalNmeaStringToLogBuffer(ubloxMessage.Nmea);


                                                                // The satellite count is stored only on success; any
                                                                // other outcome stores -1.
                                                                if (_project != null)
                                                                    _project.ProjectStatus.InternalGpsSatellites = satelliteResult.IsSuccess ? satelliteResult.ReturnValue : -1;

                                                                // The second switch has no case for InternalGpsInfo,
                                                                // so setting it causes no further handling.
                                                                type = FrameTypeEnum.InternalGpsInfo;
                                                            }
                                                            else if (_detectedReceivers.ContainsKey(fromIp.Address))
                                                            {
                                                                var receiver = _detectedReceivers[fromIp.Address];

                                                                // Any non-GGA NMEA sentence from a known receiver
                                                                // leads to this call with true.
                                                                SetInternalGpsMode(receiver, true);
                                                            }

                                                            break;

                                                        case UbloxMessageTypeEnum.Ack:
                                                            // The pending list is shared with other threads, so
                                                            // lookup and removal happen under one lock.
                                                            lock (_lockAwaitedAutomaticMessages)
                                                            {
                                                                if (_awaitedAutomaticMessages.Count > 0)
                                                                {
                                                                    // Takes the first pending entry with the same class
                                                                    // and message id; RemoveAll on the next line drops
                                                                    // every match, so duplicates are answered only once.
                                                                    awaitedMessageProcessInfo = _awaitedAutomaticMessages.Find((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                    _awaitedAutomaticMessages.RemoveAll((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                }
                                                            }

                                                            // Any Ack marks the internal GPS as found.
                                                            _project.ProjectStatus.InternalGpsFound = true;

                                                            if (GpsManager.UbloxMessagesEnabled)
                                                                GpsManager.RaiseInternalUbloxMessage($"ACK: Class id:{ubloxResult.ReturnValue.ClassId} - {ubloxResult.ReturnValue.MessageId}");

                                                            // The callback runs after the lock is released, so
                                                            // it can register new awaited messages without
                                                            // blocking.
                                                            awaitedMessageProcessInfo?.Callback?.Invoke(ubloxMessage.UbloxMessageType);
                                                            break;

                                                        case UbloxMessageTypeEnum.Nack:
                                                            lock (_lockAwaitedAutomaticMessages)
                                                            {
                                                                if (_awaitedAutomaticMessages.Count > 0)
                                                                {
                                                                    // Same matching as for Ack; a Nack removes the entry
                                                                    // too, so it is not retried here.
                                                                    awaitedMessageProcessInfo = _awaitedAutomaticMessages.Find((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                    _awaitedAutomaticMessages.RemoveAll((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                }
                                                            }


                                                            if (GpsManager.UbloxMessagesEnabled)
                                                                GpsManager.RaiseInternalUbloxMessage($"NAK: Class id:{ubloxResult.ReturnValue.ClassId} - {ubloxResult.ReturnValue.MessageId}");

                                                            // Nack callbacks receive the message type and can
                                                            // tell it apart from Ack.
                                                            awaitedMessageProcessInfo?.Callback?.Invoke(ubloxMessage.UbloxMessageType);
                                                            break;

                                                        case UbloxMessageTypeEnum.GnssConfig:
                                                            lock (_lockAwaitedAutomaticMessages)
                                                            {
                                                                if (_awaitedAutomaticMessages.Count > 0)
                                                                {
                                                                    // Same matching as for Ack and Nack.
                                                                    awaitedMessageProcessInfo = _awaitedAutomaticMessages.Find((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                    _awaitedAutomaticMessages.RemoveAll((a) => { return (a.ClassId == ubloxMessage.ClassId) && (a.MessageId == ubloxMessage.MessageId); });
                                                                }
                                                            }

                                                            // The callback receives the configuration object
                                                            // only when the parsed result is a
                                                            // GnssConfigurations and a pending entry matched;
                                                            // otherwise the entry is just removed.
                                                            if ((ubloxMessage.UbloxMessageResult is GnssConfigurations config) && (awaitedMessageProcessInfo != null))
                                                                awaitedMessageProcessInfo.Callback?.Invoke(config);

                                                            break;

                                                        default:
                                                            // Other u-blox message types are only announced, and
                                                            // only when u-blox message reporting is enabled.
                                                            if (GpsManager.UbloxMessagesEnabled)
                                                                GpsManager.RaiseInternalUbloxMessage($"Class id:{ubloxResult.ReturnValue.ClassId} - {ubloxResult.ReturnValue.MessageId}");

                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                //no ublox message received
                                                if (ubloxResult.ErrorCode != (int)ErrorCodes.UbloxPacketIncomplete)
                                                {
                                                    // Incomplete packets are expected while data is
                                                    // split across datagrams and are not logged; every
                                                    // other parse error is turned into text and logged.
                                                    var errorMessage = ErrorCodeInterpretator.GetErrorMessage((ErrorCodes)ubloxResult.ErrorCode, (object[])ubloxResult.AdditionalInfo);
                                                    _logger.WriteLog(LogLevelEnum.Error, errorMessage);
                                                }
                                            }

                                            break;

                                        case CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_EXTERNAL_GPS:
                                            // External GPS text starts at byte 12; the length
                                            // argument is packetLengthBytes - 4.
                                            var nmeaString = ByteOrderManager.ToString(data, 12, packetLengthBytes - 4);

                                            // Empty text is skipped before interpretation.
                                            if (!string.IsNullOrEmpty(nmeaString))
                                                GpsManager.AddReceivedStringAndInterpret(nmeaString);

                                            break;

                                        case CommandWithGroupsEnum.OTHER_DATA_KEEP_ALIVE:
                                            //We can have keep alive information from other receivers and so on, so taking 
                                            if (_detectedReceivers.ContainsKey(fromIp.Address))
                                            {
                                                // Keep-alives from addresses not in
                                                // _detectedReceivers are ignored entirely.
                                                var receiver = _detectedReceivers[fromIp.Address];

                                                if (_logger.ShallLog(DebugLoggingLevelsEnum.KeepAlve))
                                                    _logger.WriteLog(LogLevelEnum.Info, $"Keep alive received from {fromIp.Address} (receiver {_detectedReceivers[fromIp.Address].SerialNumber})!");

                                                // The timestamp is only ever moved forward.
                                                if (receiver.Status.LastKeepAliveReceived < DateTime.Now)
                                                    receiver.Status.LastKeepAliveReceived = DateTime.Now;

                                                // Temperature and wheel updates apply only to
                                                // receivers assigned to an array (ArrayIndex 0 or
                                                // more).
                                                if (receiver.ArrayIndex >= 0)
                                                {
                                                    // Keep-alive layout as read here: temperature at 8,
                                                    // battery at 12, wheel tick at 16, GPS state at 20.
                                                    receiver.Status.TemperatureCelsius = (int)ByteOrderManager.ToUint32(data, 8);

                                                    //Update wheel trace position only when receiver is master and refers to the receiver
                                                    if ((_project.ReceiverList.ArrayInformation.Count > receiver.ArrayIndex) &&
                                                         (_project.TriggerSourceType == TriggerSourceEnum.Wheel) &&
                                                         (_project.ReceiverList.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex >= 0) &&
                                                         (_detectedReceivers.ContainsKey(fromIp.Address)) &&
                                                         (receiver == _project.ReceiverList[_project.ReceiverList.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex]))
                                                    {
                                                        // Wheel tick handling depends on the measure state:
                                                        // it either detects the start direction or tracks
                                                        // the current position.
                                                        switch (_startAndStopMeasureState)
                                                        {
                                                            case MeasureStartAndStopStatesEnum.StartMeasureWaitingForWheelDirection:                            //Set first tick point after receivers are running
                                                                // The wheel tick at offset 16 is read as unsigned
                                                                // and cast to int.
                                                                var tickPosition = (int)ByteOrderManager.ToUint32(data, 16);

                                                                // A stored value of 0 means no baseline yet, so the
                                                                // first keep-alive sets it; a real tick position of
                                                                // 0 is replaced by the next reading.
                                                                if (_project.ProjectStatus.WheelTickPositionAtSwathStart == 0)
                                                                    _project.ProjectStatus.WheelTickPositionAtSwathStart = tickPosition;
                                                                else
                                                                {
                                                                    //But then start measuring in automatic wheel mode when a threshold of 5% of wheel's circumference is passed.
                                                                    long startPosition = tickPosition - _project.ProjectStatus.WheelTickPositionAtSwathStart;
                                                                    // The travel from the baseline is compared with the
                                                                    // calibration value as a fraction. Example:
                                                                    // calibration 1000, baseline 200, tick 260 gives
                                                                    // 0.06, so Forward and start; tick 160 gives -0.04,
                                                                    // so keep waiting.
                                                                    if (Math.Abs((double)startPosition / _project.WheelConfiguration.Calibration) >= 0.05)
                                                                    {
                                                                        _project.ProjectStatus.WheelTicksDirection = startPosition > 0 ? DirectionEnum.Forward : DirectionEnum.Backward;
                                                                        // Start is launched without awaiting; exceptions are
                                                                        // still surfaced by the helper.
                                                                        StartMeasureAsync().ForgetTaskResultButNotExceptions();
                                                                    }
                                                                }
                                                                break;

                                                            case MeasureStartAndStopStatesEnum.MeasureStarted:
                                                            case MeasureStartAndStopStatesEnum.StopMeasureInitializing:
                                                                // While measuring or initializing the stop, each
                                                                // master keep-alive overwrites the current tick
                                                                // position.
                                                                _project.ProjectStatus.CurrentTickPosition = (int)ByteOrderManager.ToUint32(data, 16);
                                                                break;

                                                            default:
                                                                break;
                                                        }

                                                        // _lastTickPos only moves when the project reports
                                                        // the current position as later than it.
                                                        if (_project.IsCurrentTickPositionLater(_lastTickPos))
                                                            _lastTickPos = _project.ProjectStatus.CurrentTickPosition;

                                                        if (_project.ProjectStatus.MeasureOngoing)
                                                        {
                                                            // The sampling below runs at most once per second,
                                                            // measured from the last reset of
                                                            // _lastWheelTickSpeedCalculation.
                                                            var passed = DateTime.Now - _lastWheelTickSpeedCalculation;
                                                            if (passed.TotalSeconds > 1)
                                                            {
                                                                var current = new PosAndTimeInfo() { Ticks = _project.ProjectStatus.CurrentTickPosition, Time = DateTime.Now };

                                                                // Each new sample beyond the first pushes out the
                                                                // oldest, so the queue holds one entry between
                                                                // calls.
                                                                _positionsAndTime.Enqueue(current);

                                                                if (_positionsAndTime.Count > 1)
                                                                {
                                                                    var first = _positionsAndTime.First();

                                                                    _positionsAndTime.Dequeue();

                                                                    // The timestamp resets only when a sample was
                                                                    // dequeued, so after an empty queue the next
                                                                    // keep-alive samples again without waiting a second.
                                                                    _lastWheelTickSpeedCalculation = current.Time;

                                                                }
                                                            }
                                                        }

                                                        // The trace position is recomputed from the tick
                                                        // direction and the configured wheel direction on
                                                        // every master keep-alive.
                                                        if (_project.WheelConfiguration != null)
                                                            _project.ProjectStatus.UpdateCurrentTracePosition(_project.ProjectStatus.WheelTicksDirection, _project.WheelConfiguration.Direction);
                                                    }

                                                    // Battery and GPS state come either from every array
                                                    // receiver in Mixed mode or only from an array's
                                                    // master receiver otherwise.
                                                    if (receiver.ArrayIndex >= 0)
                                                    {
                                                        //Update battery level/GPS status etc indo only when receiver is master/special mode is used
                                                        if ((_projectSettingsService.MeasureMode == ReceiverConfigurationModeEnum.Mixed) ||
                                                            ((Receivers.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex >= 0) && (Receivers[Receivers.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex] == _detectedReceivers[fromIp.Address])))
                                                        {
                                                            if (_project.PositioningSystem == PositioningSystemEnum.GPS)
                                                            {
                                                                // GPS state at offset 20 is used only when the
                                                                // project uses GPS positioning.
                                                                _project.ProjectStatus.InternalGpsState = (InternalGpsStateEnum)ByteOrderManager.ToUint32(data, 20);
                                                            }

                                                            if (_detectedReceivers.ContainsKey(fromIp.Address))
                                                            {
                                                                var foundReceiverInfo = _detectedReceivers[fromIp.Address];

                                                                if (foundReceiverInfo != null)
                                                                {
                                                                    // Battery level at offset 12 is stored even when it
                                                                    // is 0.
                                                                    foundReceiverInfo.Status.BatteryLevel = ByteOrderManager.ToUint32(data, 12);
                                                                    // A level of 0 does not update the system battery
                                                                    // value, so the last computed value stays.
                                                                    if (foundReceiverInfo.Status.BatteryLevel > 0)
                                                                    {
                                                                        // Conversion goes through voltage using the
                                                                        // receiver's antenna type, then to a system-wide
                                                                        // level.
                                                                        var voltage = GetBatteryVoltageFromBatteryLevel(foundReceiverInfo.AntennaID, foundReceiverInfo.Status.BatteryLevel);
                                                                        BatteryLevelForSystem = CalculateBatteryLevelFromVoltage(voltage);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                    break;
                            }
                            break;

                        default:
                            break;
                    }

                    switch (type)
                    {
                        case FrameTypeEnum.AnswerCommand:
                            //Should be answer
                            receivedPacketId = ByteOrderManager.ToUshort(data, 18);

                            if (_logger.ShallLog(DebugLoggingLevelsEnum.Ethernet))
                                _logger.WriteLog(LogLevelEnum.Info, $"Received answer from {fromIp} with packet number {receivedPacketId}; Pending sends:{_sentPackets.Count}");

                            // _sentPackets and _processedAnswer are shared with the sending side;
                            // every path below releases the mutex exactly once before leaving this
                            // block.
                            _mutexAnswers.WaitOne();
                            if (_sentPackets.ContainsKey(receivedPacketId))
                            {
                                _processedAnswer = _sentPackets[receivedPacketId];

                                // Answers to requests that already timed out are discarded, and
                                // the request entry is removed.
                                if (_processedAnswer.Status == StatusMessageEnum.Timeout)
                                {
                                    _sentPackets.Remove(receivedPacketId);
                                    _processedAnswer = null;

                                    _mutexAnswers.ReleaseMutex();

                                    break;
                                }
                                else
                                {
                                    // Commands can expect several answers. Example: 2 expected;
                                    // the first answer brings it to 1 and is dropped, the second
                                    // reaches 0 and is processed.
                                    if (--_processedAnswer.NumberOfExpectedAnswers > 0)
                                    {
                                        _processedAnswer = null;

                                        _mutexAnswers.ReleaseMutex();

                                        break;
                                    }
                                    else
                                    {
                                        //Do not remove packet from list yet! Remove after it has been used in ProcessAnswer function below - this is to prevent a race condition in ProcessAnswer
                                    }
                                }
                            }
                            else
                                _processedAnswer = null;

                            // Reached when an entry reached zero expected answers or the id was
                            // unknown.
                            _mutexAnswers.ReleaseMutex();

                            // An unknown id is only logged: the first waiting entry is named in
                            // the warning, and the break below ends handling without processing
                            // the answer.
                            if (_processedAnswer == null)
                            {
                                //Try the first packet in pending list - it is changed automatically at first
                                try
                                {
                                    _mutexAnswers.WaitOne();
                                    // Takes the first entry the enumerator yields. With an empty
                                    // collection, Current is the default pair and the ContainsKey
                                    // check below fails.
                                    var enumerator = _sentPackets.GetEnumerator();
                                    enumerator.MoveNext();
                                    var temp = enumerator.Current;
                                    var keyToMove = temp.Key;

                                    if (_sentPackets.ContainsKey(keyToMove))
                                    {
                                        _processedAnswer = _sentPackets[keyToMove];
                                        _logger.WriteLog(LogLevelEnum.Warning, $"First command awaited:{_processedAnswer.CommandId}");
                                        _logger.WriteLog(LogLevelEnum.Warning, $"Command answer recieved with the wrong packet Id. Received:{receivedPacketId}; Expected commands:{string.Join(", ", _sentPackets.Select((o) => { return o.Value.CommandId; }).ToList())}");
                                    }
                                    else
                                        _logger.WriteLog(LogLevelEnum.Warning, $"Command answer recieved with the wrong packet Id. Received:{receivedPacketId}; No waiting packets");
                                }
                                catch
                                {
                                }

                                _mutexAnswers.ReleaseMutex();
                                break;
                            }

                            // The answer carries the packet id from the datagram and the sender
                            // endpoint.
                            Answer receivedAnswer = new Answer(receivedPacketId) { IpEndPoint = fromIp };
                            int parameterCount = 0;
                            // A broadcast answer is marked by 255 in bytes 24 and 25 and carries
                            // one value read from offset 8.
                            if ((data.Length >= 26) && (data[24] == 255) && (data[25] == 255))
                            {
                                receivedAnswer.BroadcastAnswer = true;
                                receivedAnswer.AnswerParameters = new uint[1];
                                receivedAnswer.AnswerParameters[0] = ByteOrderManager.ToUint32(data, 8);
                            }
                            else
                            {
                                if (data.Length > 22)
                                {
                                    // Parameters start at offset 22; their count comes from the
                                    // pending request.
                                    parameterCount = GetParameterInResponseCount(_processedAnswer);
                                    receivedAnswer.AnswerParameters = ByteOrderManager.ToLittleEndianUInt32Array(data, 22, parameterCount);

                                    if (parameterCount == 0)
                                    {
                                        // With no count configured, one value is still read so
                                        // that the marker below can be checked.
                                        receivedAnswer.AnswerParameters = ByteOrderManager.ToLittleEndianUInt32Array(data, 22, 1);

                                        //If no response parameter count is specified then check if we have data not found error in answer - in that case a unique answer is given
                                        if (receivedAnswer.AnswerParameters[0] == 0xCCCCCCCC)
                                        {
                                            // CommandGroup 0xFF with Error status marks this
                                            // unique answer for ProcessAnswer.
                                            receivedAnswer.CommandGroup = 0xFF;
                                            receivedAnswer.Status = StatusMessageEnum.Error;
                                        }
                                    }

                                    // A count of -1 is only logged here.
                                    if (parameterCount == -1)
                                        _logger.WriteLog(LogLevelEnum.Info, $"Command {_processedAnswer.CommandId},{_processedAnswer.SubCommand} recieved with parameter count not set.");
                                }
                            }

                            //... and process the command which will remove the packet ID from pending commands
                            ProcessAnswer(_processedAnswer, receivedAnswer);

                            break;

                        case FrameTypeEnum.TestMode:
                            // Test-mode fields are read with BitConverter, i.e. in the machine's
                            // byte order, unlike the ByteOrderManager reads above: command at 22,
                            // mode at 24.
                            var command = (CommandEnum)(BitConverter.ToUInt16(data, 22));

                            TestModeInfo info = null;

                            switch (command)
                            {
                                case CommandEnum.Test_SetTestMode:
                                    var testMode = (TestModeEnum)BitConverter.ToUInt32(data, 24);
                                    info = new TestModeInfo() { TestMode = testMode };

                                    switch (testMode)
                                    {
                                        case TestModeEnum.None:
                                            break;

                                        case TestModeEnum.Other:
                                            // Parameters hold the command first, then four values
                                            // from offsets 28, 32, 36 and 40.
                                            info.Parameters = new uint[5];
                                            info.Parameters[0] = (uint)command;

                                            for (int c = 0; c < 4; c++)
                                                info.Parameters[c + 1] = BitConverter.ToUInt32(data, 24 + 4 * (c + 1));

                                            break;
                                    }
                                    break;

                                case CommandEnum.Test_Reset:
                                case CommandEnum.Test_SendNmea:
                                    // Reset and SendNmea carry only the command code.
                                    info = new TestModeInfo() { Parameters = new uint[] { (uint)command } };
                                    break;

                                case CommandEnum.Test_StopMeasure:
                                    info = new TestModeInfo();
                                    // Two values per project receiver follow the command. Example:
                                    // 3 receivers give 6 values at offsets 26, 30, … 46 and an
                                    // array of 7.
                                    var numReceivers = _project.ReceiverList.Count * 2;

                                    info.Parameters = new uint[1 + numReceivers];
                                    info.Parameters[0] = (uint)command;

                                    for (int c = 0; c < numReceivers; c++)
                                    {
                                        var ref1 = BitConverter.ToUInt32(data, 22 + c * 4 + 4);  //+ 4 because reference offset
                                        info.Parameters[c + 1] = ref1;
                                    }
                                    break;
                            }

                            break;


                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including out-of-range reads on short packets, is logged with its
                // message; nothing is rethrown.
                _logger.WriteLog(LogLevelEnum.Error, $"Error when interpret incoming message: {ex.Message}!", ex);
            }
        }
    }

}
