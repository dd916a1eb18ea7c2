/*
 * Runs the scan steps that read each receiver's firmware-dependent properties and then work out
 * how the receivers are chained into arrays. The property step sends a fixed sequence of commands
 * to each receiver in _project.ReceiverList. The three detection steps raise a SyncOut line on one
 * receiver, poll the SyncIn state of the others, and then clear the line again. They must run in
 * order: the right-most step fills the first dictionary and marks every receiver's ArrayIndex as
 * -1, the left-most step only considers receivers still at -1, and the centre step uses both
 * dictionaries and the ConnectionToLeft/ConnectionToRight links to return the ordered receiver
 * list. Problems are sent as warnings through SendStatusEvent, and any remaining message turns the
 * returned ResultStatus into a GenericError.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using Prism.Events;
using RaptorData;

namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region DetermineFirmware

        /// <summary>
        /// Handles the firmware process received from ParentScanHandlerForScanTool after Connect step has passed
        /// </summary>
        private ResultStatus<(bool supportedFw, bool detectPositionSupported)> ScanStepFetchReceiverProperties()
        {
            // ReturnValue starts with both flags false; supportedFw is set only at the end when no
            // error is left, and detectPositionSupported is set in step 4.
            var result = new ResultStatus<(bool supportedFw, bool detectPositionSupported)>();

            // Shared by all receivers: a non-empty message ends the current receiver's step loop
            // and also keeps later receivers' loops from running, unless it is cleared below as a
            // firmware warning.
            string errorMessage = null;
            // Becomes false once a receiver's loop ends with an errorMessage equal to its own
            // WarningMessage; the final error text is then taken from the receivers' warnings.
            bool allSupportedFirmware = true;
            
            foreach (var receiverInfo in _project.ReceiverList)
            {
                // Each receiver's index is reset to 0 here, including receivers skipped below; the
                // right-most detection step later sets it to -1 as its unassigned marker.
                receiverInfo.ArrayIndex = 0;
                //Do not check for receivers have communication problem command as a result of a previous scan.
                if (receiverInfo.CommunicationStatusInfo.CommunicationFailureCommand == UnionCommand.Null)
                {
                    // Steps 0 to 6 run in order, followed by the default step; a step ends the
                    // sequence early either by setting commandStep to -1 or by leaving a non-empty
                    // errorMessage, which the loop condition checks before the next step.
                    for (var commandStep = 0; commandStep != -1 && string.IsNullOrEmpty(errorMessage);)
                    {
                        switch (commandStep)
                        {
                            case 0:
                                //Check new FW using a new command For old FW CMD_FIRMWARE_VERSION_HIGH cause firmware crash
                                var newFWGetInfoResult = (ResultStatus)PerformCommand(receiverInfo, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS,
                                    default, null, false, 700);
                                // On failure the older query is tried instead; if it fails, the
                                // warning carries the first command's error, and a non-empty
                                // errorMessage from the fallback stops this receiver's remaining
                                // steps.
                                if (newFWGetInfoResult.IsError)
                                {
                                    //Try using old way
                                    if (!GetReceiverHardwareAndFirmwareInfoOldWay(receiverInfo, out errorMessage))
                                    {
                                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, newFWGetInfoResult.Error);
                                    }
                                }

                                // Unsupported firmware skips every later step for this receiver,
                                // because -1 is not incremented below and the loop exits.
                                if (receiverInfo.HasSupportedFirmware == false)
                                {
                                    commandStep = -1;
                                }
                                break;
                            // The read is only sent to firmware at or above Version_6_1_C; older
                            // versions pass through this step with no command sent.
                            case 1:
                                // Do not destroy result from older commands!
                                if (receiverInfo.FirmwareVersion >= FirmwarePattern.Version_6_1_C)
                                {
                                    var commandStatus = PerformCommand(receiverInfo, CommandGroupEnum.SYSTEM,
                                        CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS);
                                    if (commandStatus.IsSuccess)
                                    {
                                        var buffer = (uint[])commandStatus.ReturnValue;
                                    }
                                }

                                break;
                            case 2:
                                // A successful read stores the first word of the returned uint
                                // array as the baud rate; a failed read leaves
                                // ExternalApplianceBaudRate unchanged and sends no status event.
                                var getExternalUartResult = PerformCommand(receiverInfo, CommandGroupEnum.EXTERNAL_GPS,
                                    CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE);
                                if (getExternalUartResult.IsSuccess)
                                {
                                    var buffer = (uint[])getExternalUartResult.ReturnValue;
                                    receiverInfo.ExternalApplianceBaudRate = (int)buffer[0];
                                }
                                break;
                            case 3:
                                // Receiver type is only adjusted without a crossover connection.
                                // When exactly one receiver is expected and exactly one is found,
                                // it is forced to Master. Otherwise a receiver whose production
                                // line is neither Slave nor Master is set to Slave, with a
                                // warning. A message from SetReceiverType ends the step loop.
                                if (ConnectToCrossOver == false)
                                {
                                    if (_scanSettings.ReceiverCountFoundLimit == 1 && Receivers.Count == 1)
                                    {
                                        SetReceiverType(receiverInfo, ReceiverProductionLineEnum.Master, out errorMessage);
                                    }
                                    else if (receiverInfo.ReceiverProductionLine != ReceiverProductionLineEnum.Slave &&
                                             receiverInfo.ReceiverProductionLine != ReceiverProductionLineEnum.Master)
                                    {
                                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber,
                                            $"Receiver {receiverInfo.SerialNumber} is not an array receiver. It is set as a slave!");
                                        SetReceiverType(receiverInfo, ReceiverProductionLineEnum.Slave, out errorMessage);
                                    }
                                }
                                break;
                            case 4:
                                // Stays null in crossover mode, so WheelId keeps its previous
                                // value there, while position detection is still flagged as
                                // supported.
                                OperationResult<ushort> getWheelIdResult = null;
                                if(!ConnectToCrossOver)
                                {
                                    // Get WheelID (only for "extra" receivers; the receiver connected to PC.)
                                    getWheelIdResult = GetWheelInfo(receiverInfo);
                                    // This break only leaves the switch; the non-empty
                                    // errorMessage then stops the step loop, so this receiver does
                                    // not reach the line that enables position detection.
                                    if (getWheelIdResult.IsError)
                                    {
                                        errorMessage = ErrorCodeInterpretator.GetErrorMessage(getWheelIdResult);
                                        SendStatusEvent(LogLevelEnum.Warning, getWheelIdResult.ErrorCode, errorMessage);
                                        break;
                                    }
                                }

                                if (getWheelIdResult != null)
                                    receiverInfo.WheelId = getWheelIdResult.ReturnValue;

                                //Enable auto-detect position.
                                result.ReturnValue.detectPositionSupported = true;

                                break;
                            case 5:
                                // A failed shooting-channel read is only a warning, but a
                                // non-empty message left by it still stops the loop once the ADC
                                // channel read below has run in this same step.
                                if (!GetShootingChannel(receiverInfo, out errorMessage))
                                {
                                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                                }

                                var eAdcChResult = PerformCommand(receiverInfo, CommandGroupEnum.MEASURE_SETTINGS,
                                    CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL);
                                if (eAdcChResult.IsSuccess)
                                {
                                    // The first returned word is cast to byte, which keeps only
                                    // its low 8 bits; for example 0x103 becomes 3.
                                    receiverInfo.AdcChannel = (byte)((uint[])eAdcChResult.ReturnValue)[0];
                                }
                                else
                                {
                                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, eAdcChResult.Error);
                                }

                                break;
                            case 6:
                                // The protocol structure version is read only on firmware at or
                                // above Version_6_1_C. A version above 2 sets WarningMessage but
                                // not errorMessage, so the loop still goes on to the default step.
                                if (receiverInfo.FirmwareVersion >= FirmwarePattern.Version_6_1_C)
                                {
                                    var commandStatus = PerformCommand(receiverInfo, CommandGroupEnum.SYSTEM,
                                        CommandWithGroupsEnum.SYSTEM_PROTOCOLSTRUCTURE);
                                    if (commandStatus.IsSuccess)
                                    {
                                        var buffer = (uint[])commandStatus.ReturnValue;
                                        receiverInfo.ProtocolStructureVersion = (int)buffer[0];

                                        const int supportedProtocolStructureVersion = 2;
                                        if (receiverInfo.ProtocolStructureVersion >
                                            supportedProtocolStructureVersion)
                                        {
                                            receiverInfo.WarningMessage = "Non-supported protocol version! Downgrade FW!";
                                        }
                                    }
                                }

                                break;
                            // Any step number past 6 ends the sequence.
                            default:
                                // Clean up
                                commandStep = -1;
                                break;
                        }

                        // Next command
                        if (commandStep != -1)
                        {
                            // A value of -1 is left unchanged so the loop condition ends the loop.
                            commandStep++;
                        }
                    }
                }

                // An errorMessage equal to the receiver's own WarningMessage counts as a firmware
                // warning. It is cleared so the following receivers still run their steps, and the
                // overall result is marked as unsupported firmware instead.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    if (receiverInfo.WarningMessage == errorMessage)
                    {
                        errorMessage = null;
                        allSupportedFirmware = false;
                    }
                }
            }

            if (!allSupportedFirmware)
            {
                // With a firmware warning, the error text is the WarningMessage of the first
                // receiver in Receivers that has one; this reads Receivers rather than
                // _project.ReceiverList.
                errorMessage = Receivers.First(o => !string.IsNullOrEmpty(o.WarningMessage)).WarningMessage;
            }
            else if (string.IsNullOrEmpty(errorMessage))
            {
                // Set only when no error remains; All gives true for an empty collection and
                // otherwise requires every receiver to report supported firmware.
                result.ReturnValue.supportedFw = Receivers.All(o => o.HasSupportedFirmware);

            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Any remaining message turns the result into a GenericError, while the flags
                // already set stay in ReturnValue.
                result.SetError(ErrorCodesCommonEnum.GenericError, errorMessage);
            }
            return result;

        }

        #endregion

        #region DetermineReceiverPositions

        /// <summary>
        /// Detect if any of the receivers is right-most in any discovered array.
        /// </summary>
        private ResultStatus<string> ScanStepDetectRightmostReceiver(
            Dictionary<int, IReceiverInfo> rightMostReceiverPerArray)
        {
            // ReturnValue collects readable notes, one per line, and is kept separate from the
            // error state set at the end.
            var result = new ResultStatus<string>();

            string errorMessage = null;
            bool syncOutFound;
            // Index given to the next right-most receiver found. It advances only when
            // MultiArrayAllowed is true, so otherwise every right-most candidate competes for
            // index 0.
            byte arrayIndex = 0;
            // Set when a second right-most receiver claims an index that is already taken; the
            // scan then stops once that receiver's SyncOut has been cleared.
            bool noErrorFinding = false;
            byte[] payloadBuffer;
            // loop through all receivers to find the right most in each discovered array
            foreach (var receiverItem in _project.ReceiverList)
            {
                //clear old array index from previous scan
                receiverItem.ArrayIndex = -1;

                //Set SyncOut to high on receiver item
                if (!SetSyncOutHighNewStructure(receiverItem, out syncOutFound, out errorMessage))
                {
                    // A failed SyncOut set is reported, but the receiver's SyncOut is still
                    // cleared below. Because errorMessage is an out argument, each receiver's call
                    // replaces the previous message, so the final error reflects only the last
                    // receiver processed.
                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                }
                else if (syncOutFound)
                {
                    // The index already has a right-most receiver, which can only happen with
                    // MultiArrayAllowed false. For example, if receivers A and C both report
                    // SyncOut, A takes index 0 and C lands here: a note naming both is added and
                    // the scan stops.
                    if (rightMostReceiverPerArray.ContainsKey(arrayIndex))
                    {
                        result.ReturnValue +=
                            string.Format(
                                MessageStringResource.Error_ReceiverRightMostAlreadyExist_String +
                                "\n", receiverItem.Name,
                                rightMostReceiverPerArray[arrayIndex].Name);
                        receiverItem.ReceiverRole = ReceiverRoleEnum.Right;
                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                        // We don't find out to detect antenna position with two arrays of the same array number.
                        noErrorFinding = true;
                    }
                    else
                    {
                        // 255 marks the right-most position; the later steps give left-most
                        // receivers position 1 and centre receivers positions from 2 upward.
                        receiverItem.PositionWithinArray = 255;
                        receiverItem.ReceiverRole = ReceiverRoleEnum.Right;
                        receiverItem.ArrayIndex = arrayIndex;
                        payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.Right);


                        // The answer to the Right packet is ignored; a send failure is only
                        // reported, and the receiver stays registered as right-most.
                        var sendRightResult = CreateAndSendPacketForReceiverNewStructure(receiverItem, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION,
                                            AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                        if (sendRightResult.IsError)
                        {
                            errorMessage = sendRightResult.Error;
                            SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                        }

                        // A right-most receiver points to itself on the right; the final ordering
                        // walks ConnectionToLeft links starting from it.
                        receiverItem.ConnectionToRight = receiverItem;
                        // Add cannot hit an existing key here, because the branch above handles an
                        // index that is already taken.
                        rightMostReceiverPerArray.Add(arrayIndex, receiverItem);

                        //Multiple arrays are allowed
                        if (_scanSettings.MultiArrayAllowed)
                            arrayIndex++;
                    }

                }

                //Clear the SyncOut high on receiver item
                payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.ClearSyncOut);
                // SyncOut is cleared on every receiver, found or not, before the next one is
                // tested; a failure to clear ends the scan with that message as the error.
                var result1 = CreateAndSendPacketForReceiverNewStructure(receiverItem, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC,
                                    AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                if (result1.IsError)
                {
                    errorMessage = result1.Error;
                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                    break;
                }

                if (noErrorFinding)
                    break;
            }

            // With no right-most receiver found, a note is added; the array count below is still
            // set to 1, so later steps see one array.
            if (rightMostReceiverPerArray.Count == 0)
            {
                result.ReturnValue += "No right-most antenna found!\n";
                SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
            }

            Receivers.ArrayInformation.Count = rightMostReceiverPerArray.Count == 0 ? 1 : rightMostReceiverPerArray.Count;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, errorMessage);
            }
            return result;
        }

        /// <summary>
        /// Detect one or multiple receivers that can be left-most.
        /// We know the right-most in all arrays.
        /// </summary>
        private ResultStatus<string> ScanStepDetectLeftmostReceiver(
            Dictionary<int, IReceiverInfo> rightMostReceiverPerArray,
            Dictionary<int, IReceiverInfo> leftMostReceiverPerArray)
        {
            var result = new ResultStatus<string>();

            string errorMessage=null;
            bool syncOutFound;
            bool syncInFound;
            bool syncInActive;

            // Without any right-most receiver there is nothing to pair with, and the result is
            // returned with no notes and no error.
            if (rightMostReceiverPerArray.Count != 0)
            {
                bool noErrorFinding = false;
                ResultStatus commandResult;
                byte[] payloadBuffer;

                // Counts left-most indexes independently of the dictionary keys and advances only
                // with MultiArrayAllowed. For example, with two right-most receivers and the flag
                // on, the left-most found for the first gets 0 and the one found for the second
                // gets 1.
                byte arrayIndex = 0;
                foreach (var kp in rightMostReceiverPerArray)
                {
                    // Set SyncOut.
                    if (!SetSyncOutHighNewStructure(kp.Value, out syncOutFound, out errorMessage))
                    {
                        // A failure here is reported, and the search for a connected receiver
                        // still runs.
                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                    }

                    // Find receiver connected.
                    foreach (var receiverItem in _project.ReceiverList)
                    {
                        // Only receivers still at -1 from the right-most step are candidates, so
                        // right-most receivers and left-most receivers already assigned are
                        // skipped.
                        if (!ReferenceEquals(receiverItem, kp.Value) && receiverItem.ArrayIndex == -1)
                        {
                            // Find synch in for a given SyncOut.
                            if (!GetSyncInStateNewStructure(receiverItem, out syncInFound, out syncInActive, out errorMessage))
                            {
                                SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                            }
                            else if (syncInFound)
                            {

                                // A second left-most for the same index adds a note naming both
                                // receivers, sets the Left role, and ends this search without
                                // registering the receiver.
                                if (leftMostReceiverPerArray.ContainsKey(arrayIndex))
                                {
                                    result.ReturnValue +=
                                        string.Format(
                                            MessageStringResource.Error_ReceiverLeftMostAlreadyExist_String + "\n",
                                            receiverItem.Name, leftMostReceiverPerArray[arrayIndex].Name);
                                    receiverItem.ReceiverRole = ReceiverRoleEnum.Left;
                                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                                    noErrorFinding = true;
                                    break;
                                }
                                else
                                {
                                    // The receiver whose SyncIn responds to the right-most
                                    // receiver's SyncOut is taken as that array's left end at
                                    // position 1, and its ConnectionToLeft points back to the
                                    // right-most receiver.
                                    leftMostReceiverPerArray.Add(arrayIndex, receiverItem);
                                    receiverItem.PositionWithinArray = 1;
                                    receiverItem.ReceiverRole = ReceiverRoleEnum.Left;
                                    receiverItem.ConnectionToLeft = kp.Value;
                                    receiverItem.ArrayIndex = arrayIndex;

                                    // The receiver synced with right-most receiver in an array
                                    payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.Left);


                                    // The answer is ignored; a send failure sets errorMessage,
                                    // which ends the inner search but not the loop over right-most
                                    // receivers.
                                    var result1 = CreateAndSendPacketForReceiverNewStructure(receiverItem, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION,
                                                                                             AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                                    if (result1.IsError)
                                    {
                                        errorMessage = result1.Error;
                                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                                    }

                                    // Multiple arrays are allowed
                                    if (_scanSettings.MultiArrayAllowed)
                                        arrayIndex++;

                                    // Only one left-most receiver is accepted per right-most
                                    // receiver.
                                    break;
                                }
                            }
                        }
                        // errorMessage is also rewritten by each GetSyncInStateNewStructure call,
                        // so a non-empty message from any candidate ends the search for this
                        // right-most receiver.
                        if (!string.IsNullOrEmpty(errorMessage) || noErrorFinding)
                            break;
                    }

                    // Clear SyncOut
                    payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.ClearSyncOut);
                    // The right-most receiver's SyncOut is cleared after each search, whether or
                    // not a left-most was found; a failure appends its text to the existing
                    // message.
                    commandResult = CreateAndSendPacketForReceiverNewStructure(kp.Value, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC,
                                                                               AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                    if (commandResult.IsError)
                    {
                        errorMessage = errorMessage + "\n" + commandResult.Error;
                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                    }

                    // Checked once per right-most receiver, so the note is added again for each
                    // one processed while no left-most receiver has been found.
                    if (leftMostReceiverPerArray.Count == 0)
                    {
                        result.ReturnValue += MessageStringResource.Error_NoLeftMostAntennaFound_Text + "\n";
                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                    }
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, errorMessage);
            }
            return result;
        }

        /// <summary>
        /// Detect the position of each remaining receiver not discovered yet.
        /// This involves a little guesswork since the detection is not 100% accurate.
        /// </summary>
        private ResultStatus<List<IReceiverInfo>> ScanStepDetectOrderOfCenterReceivers(
            Dictionary<int, IReceiverInfo> rightMostReceiverPerArray,
            Dictionary<int, IReceiverInfo> leftMostReceiverPerArray)
        {
            var result = new ResultStatus<List<IReceiverInfo>>();

            string errorMessage = null;
            bool syncOutFound;
            bool syncInFound;
            bool syncInActive;
            // Keep track of which receivers we have handled already.
            List<IReceiverInfo> handledReceivers = new List<IReceiverInfo>(_project.ReceiverList.Count);

            // Add each right-most receiver to the list of "handled receivers"
            if (rightMostReceiverPerArray.Count > 0)
            {
                // Right-most receivers count as handled from the start, so they are never picked
                // as a new starting receiver.
                handledReceivers.AddRange(rightMostReceiverPerArray.Select(o => o.Value));
            }

            // Index of the array being walked; it is also the guessed index for receivers that
            // have none.
            int arrayIndex = 0;
            IReceiverInfo currentReceiverInfo;

            if (_project.ReceiverList.Count > handledReceivers.Count)
            {
                // We need to determine the positions of the receivers left behind.

                if (leftMostReceiverPerArray.ContainsKey(arrayIndex))
                {
                    currentReceiverInfo = leftMostReceiverPerArray[arrayIndex];
                }
                else if (leftMostReceiverPerArray.Count > 0)
                {
                    // With no left-most receiver at index 0, the left-most with the smallest key
                    // starts the walk, and that receiver's own ArrayIndex becomes the current
                    // index.
                    currentReceiverInfo = leftMostReceiverPerArray.Single(o => o.Key == leftMostReceiverPerArray.Min(o1 => o1.Key)).Value;
                    arrayIndex = currentReceiverInfo.ArrayIndex;
                }
                else
                {
                    // Just take any receiver and guess that it the left-most somewhere "inside".
                    arrayIndex = rightMostReceiverPerArray.Count == 0 ? 0 : rightMostReceiverPerArray.Count - 1;
                    // With no left-most receiver at all, the first unhandled receiver is guessed
                    // to belong to the last right-most index; for example, with two right-most
                    // receivers it gets index 1, and with none it gets index 0.
                    currentReceiverInfo = _project.ReceiverList.FirstOrDefault(o => !handledReceivers.Contains(o));
                    currentReceiverInfo.ArrayIndex = arrayIndex;
                }

                byte[] payloadBuffer;
                uint nbr = 1; // "Pairs of two" handled so far. If for example nbr=3 we have handled the pairs 1-2, 2-3 and 3-4.
                bool receiverDetected;

                // While we have unhandled receivers
                while (handledReceivers.Count < _project.ReceiverList.Count)
                {
                    // A null receiver means the previous array ended at its right-most receiver.
                    // The next start is the left-most at the next index, then the left-most with
                    // the nearest higher index, and otherwise a guessed unhandled receiver.
                    if (currentReceiverInfo == null)
                    {
                        // If we did not have a receiver, let us take one.
                        if (leftMostReceiverPerArray.ContainsKey(++arrayIndex))
                        {
                            currentReceiverInfo = leftMostReceiverPerArray[arrayIndex];
                        }
                        else if (leftMostReceiverPerArray.Count == 0)
                        {
                            // Another guess...
                            arrayIndex = rightMostReceiverPerArray.Count - 1;
                            // With no left-most receivers, the guess uses Count - 1, which is -1
                            // when there is no right-most receiver either.
                            currentReceiverInfo = _project.ReceiverList.FirstOrDefault(o => !handledReceivers.Contains(o));
                            currentReceiverInfo.ArrayIndex = arrayIndex;
                        }
                        else if (leftMostReceiverPerArray.Any(o => o.Key >= arrayIndex))
                        {
                            // Picks the smallest left-most key not below the current index and
                            // continues with that receiver's ArrayIndex.
                            currentReceiverInfo = leftMostReceiverPerArray.Single(o =>
                                o.Key == leftMostReceiverPerArray.Where(o2 => o2.Key >= arrayIndex)
                                    .Min(o1 => o1.Key)).Value;
                            arrayIndex = currentReceiverInfo.ArrayIndex;
                        }
                        else
                        {
                            // Another guess...
                            arrayIndex = rightMostReceiverPerArray.Count - 1;
                            currentReceiverInfo = _project.ReceiverList.FirstOrDefault(o => !handledReceivers.Contains(o));
                            currentReceiverInfo.ArrayIndex = arrayIndex;
                        }
                    }
                    else if (currentReceiverInfo.ArrayIndex < 0)
                    {
                        // If we take a receiver without an index, let us set a guessed index
                        currentReceiverInfo.ArrayIndex = arrayIndex;
                    }

                    // Set SyncOut.
                    if (!SetSyncOutHighNewStructure(currentReceiverInfo, out syncOutFound, out errorMessage))
                    {
                        // A failure to set SyncOut is reported, and the SyncIn poll below still
                        // runs.
                        SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                    }

                    receiverDetected = false;
                    // Every other receiver is polled, handled ones included; the first one that
                    // reports SyncIn is taken as the right-hand neighbour of the current receiver.
                    foreach (var item in _project.ReceiverList)
                    {
                        // Find receiver connected.
                        if (!ReferenceEquals(item, currentReceiverInfo))
                        {
                            if (!GetSyncInStateNewStructure(item, out syncInFound, out syncInActive, out errorMessage))
                            {
                                SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                            }
                            else if (syncInFound)
                            {
                                // Links the two receivers both ways and places the neighbour in
                                // the current array.
                                item.ConnectionToLeft = currentReceiverInfo;
                                item.ArrayIndex = arrayIndex;
                                currentReceiverInfo.ConnectionToRight = item;

                                // Clear SyncOut.
                                payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.ClearSyncOut);
                                // The current receiver's SyncOut is cleared before the neighbour
                                // is sent SetSyncOut below, so the neighbour can act as the source
                                // in the next pass.
                                var result1 = CreateAndSendPacketForReceiverNewStructure(currentReceiverInfo, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC,
                                                                                         AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                                if (result1.IsError)
                                {
                                    errorMessage = result1.Error;
                                    SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                                }

                                // Set SyncIn to high on receiver.
                                if (rightMostReceiverPerArray.Count <= arrayIndex || !ReferenceEquals(item, rightMostReceiverPerArray[arrayIndex]))
                                {
                                    // Only if the SyncIn receiver has no concrete role.
                                    if (item.ReceiverRole == ReceiverRoleEnum.None)
                                    {
                                        // A neighbour that is not this array's right-most and has
                                        // no role yet becomes Centre and is sent SetSyncOut, but
                                        // only while no error is pending; receivers that already
                                        // have a Left or Right role keep it.
                                        item.ReceiverRole = ReceiverRoleEnum.Centre;
                                        if (string.IsNullOrEmpty(errorMessage))
                                        {
                                            payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.SetSyncOut);


                                            var result2 = CreateAndSendPacketForReceiverNewStructure(item, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION,
                                                AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                                            if (result2.IsError)
                                            {
                                                errorMessage = result2.Error;
                                                SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                                            }
                                        }
                                    }
                                }

                                // Remember the processed receiver.
                                handledReceivers.Add(currentReceiverInfo);

                                // The found receiver becomes the next to process.
                                currentReceiverInfo = item;

                                // Position numbering: the left-most is at 1 and nbr starts at 1,
                                // so the first centre receiver gets 2 and nbr becomes 2, the next
                                // gets 3, and so on.
                                if (rightMostReceiverPerArray.Count <= arrayIndex || !ReferenceEquals(item, rightMostReceiverPerArray[arrayIndex]))
                                {
                                    // Detect the position of the receiver.
                                    item.PositionWithinArray = (byte)(nbr + 1);
                                    nbr++;
                                }
                                else if (_scanSettings.MultiArrayAllowed)
                                {
                                    //This receiver is the rightmost receiver of it's array. It cannot have a position index.
                                    nbr = 1;
                                    // Reaching this array's right-most with MultiArrayAllowed
                                    // resets the numbering and clears the current receiver, so the
                                    // next array is chosen at the top of the loop. Without the
                                    // flag the right-most stays current, and since it is already
                                    // handled, the branch below takes a new unhandled receiver.
                                    currentReceiverInfo = null;
                                }

                                receiverDetected = true;
                                break;
                            }
                        }
                        // A non-empty errorMessage from any poll ends the search for a neighbour.
                        if (!string.IsNullOrEmpty(errorMessage))
                            break;
                    }
                    if (!receiverDetected)
                    {
                        // We did not pair with any other receiver. We guess that this is an unconnected receiver. Mark it as handled.
                        payloadBuffer = ByteOrderManager.ToBigEndian((int)AntennaDetectPacket.ClearSyncOut);
                        var result1 = CreateAndSendPacketForReceiverNewStructure(currentReceiverInfo, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC,
                                                                                 AnswerWaitModeEnum.WaitAndIgnoreAnswer, payloadBuffer);
                        if (result1.IsError)
                        {
                            errorMessage = result1.Error;
                            SendStatusEvent(LogLevelEnum.Warning, _errorCodeStartNumber, errorMessage);
                        }
                        handledReceivers.Add(currentReceiverInfo);
                        // Moves on to the first unhandled receiver, or to null once the handled
                        // count reaches Receivers.Count.
                        if (handledReceivers.Count < Receivers.Count)
                        {
                            currentReceiverInfo = _project.ReceiverList.FirstOrDefault(o => !handledReceivers.Contains(o));
                        }
                        else
                        {
                            currentReceiverInfo = null;
                        }
                    }
                    else
                    {
                        // Only take a new receiver of the one we have is already handled. Else use the one we have just found.
                        if (currentReceiverInfo != null && handledReceivers.Contains(currentReceiverInfo))
                        {
                            currentReceiverInfo = _project.ReceiverList.FirstOrDefault(o => !handledReceivers.Contains(o));
                        }
                    }
                }
            }

            // We now have all arrays. Add all receivers to an array.
            arrayIndex = 0;
            // The handled list is reused to build the final order: each array is walked from its
            // right-most receiver along ConnectionToLeft links.
            handledReceivers.Clear();
            if (rightMostReceiverPerArray.Count > 0)
            {
                // The walk starts from the right-most receiver with key 0.
                handledReceivers.Add(rightMostReceiverPerArray[arrayIndex]);
                currentReceiverInfo = rightMostReceiverPerArray[arrayIndex];
            }
            else
            {
                currentReceiverInfo = null;
            }
            //Do while all receivers are not in handledRecievers
            while (handledReceivers.Count < _project.ReceiverList.Count)
            {
                // When a chain ends, the next start is an unhandled Right receiver, then a
                // receiver with no links at all, then any receiver without a right neighbour.
                if (currentReceiverInfo == null)
                {
                    currentReceiverInfo = _project.ReceiverList.Where(o => o.ReceiverRole == ReceiverRoleEnum.Right && !handledReceivers.Contains(o)).FirstOrDefault();
                    if (currentReceiverInfo == null)
                        currentReceiverInfo = _project.ReceiverList.Where(o => o.ConnectionToRight == null && o.ConnectionToLeft == null && !handledReceivers.Contains(o)).FirstOrDefault();
                    if (currentReceiverInfo == null)
                        currentReceiverInfo = _project.ReceiverList.Where(o => o.ConnectionToRight == null && !handledReceivers.Contains(o)).FirstOrDefault();
                    // If no start can be found while receivers remain, _detectedReceivers is
                    // cleared and the partly built list is still returned.
                    if (currentReceiverInfo == null)
                    {
                        // We can not handle more array-receivers.
                        _detectedReceivers.Clear();
                        break;
                    }
                    handledReceivers.Add(currentReceiverInfo);
                }
                else if (currentReceiverInfo.ConnectionToLeft != null && !handledReceivers.Contains(currentReceiverInfo.ConnectionToLeft))
                {
                    // Follows the left link; a chain stops at a receiver already in the list, such
                    // as the left-most receiver whose ConnectionToLeft points back at the
                    // right-most.
                    currentReceiverInfo = currentReceiverInfo.ConnectionToLeft;
                    handledReceivers.Add(currentReceiverInfo);
                }
                else
                {
                    currentReceiverInfo = null;
                }
            }

            // Each array was listed right to left, so reversing gives left to right; for example
            // R0, C2, C1, L0, R1, L1 becomes L1, R1, L0, C1, C2, R0.
            handledReceivers.Reverse();
            result.ReturnValue = handledReceivers;

            // errorMessage here holds the last message left by the detection loop, since each poll
            // and each SyncOut call overwrote it.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, errorMessage);
            }
            return result;
        }

        #endregion



    }
}
