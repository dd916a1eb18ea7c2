/*
 * Sends a firmware or FPGA binary file to a set of receivers over the network and then orders them
 * to apply it, all within one method of a partial class. The call first asks listeners to stop
 * measuring. It then either puts firmware targets into default settings or filters the list by the
 * FPGA family taken from the end of the file name. The whole file is read into memory and sent in
 * round-robin passes: acknowledged 508-byte packets for receivers using the new command structure,
 * and unacknowledged 930-byte packets for the rest. Keep-alive checks are off during the transfer,
 * a StartMeasure event is raised in the finally block, and on overall success the project and
 * detected receiver lists are cleared.
 */
using QuadaLor.Core;
using Prism.Events;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using QuadaLor.Core.NET;
using QuadaLor.Core.NET.Events;
namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        /// <summary>
        /// Returns a ResultStatus carrying any error set along the way. For FPGA updates the
        /// caller's receiversToUpdate list is changed in place, because receivers of another family
        /// are removed from it. Progress events go to the eventAggregator argument, so a null
        /// argument means no progress is published, while measurement start and stop events go to
        /// the _eventAggregator field.
        /// </summary>
        public ResultStatus UpdateBinary(UpdateBinaryTypeEnum updateType, string fileName, IList<IReceiverInfo> receiversToUpdate, IEventAggregator eventAggregator = null)
        {
            // Starting capacity for the whole file; it is replaced by an array of the file's exact
            // length when the file is larger, so the file is always held in memory at once.
            byte[] buffer = new byte[400000];
            // Legacy packets are numbered from 1, while the new-structure counter starts at 0 and
            // is the value an acknowledgement's first parameter must echo.
            ushort packetNumber = 1;
            ushort internalPacketNumber = 0;
            ResultStatus result = new ResultStatus();
            // A null or empty list sets the error, so the large block below is skipped and the
            // method returns that error.
            if (receiversToUpdate == null || receiversToUpdate.Count == 0)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, "No receivers are selected to be updated!");
            }
            if (string.IsNullOrEmpty(result.Error))
            {
                // Without a subscriber to StartAndStopMeasureProgressEvent, no stop request is
                // published at all, not even through the aggregator.
                if (StartAndStopMeasureProgressEvent != null)
                {
                    // The args start in the Error state and handlers report back by changing
                    // ResultState; any value other than Error makes the method return at once with
                    // the generic error code.
                    MeasureEventArgs e = new MeasureEventArgs(MeasureStartAndStopStatesEnum.StopMeasureInitializing, SuccessEnum.Error);
                    _eventAggregator?.GetEvent<MeasureStartStopEvent>().Publish(e);
                    StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum.StopMeasureInitializing, e);
                    if (e.ResultState != SuccessEnum.Error)
                    {
                        return new ResultStatus((int)ErrorCodesCommonEnum.GenericError, "Failed to trigger update binary event!", StatusMessageEnum.Ok);
                    }
                }
                string errorsDuringDefaultSettings = null;
                if (updateType == UpdateBinaryTypeEnum.Firmware)
                {
                    // Go to default setting before FW update to ensure e.g adc counts are not 0
                    foreach (var receiver in receiversToUpdate)
                    {
                        // The flag is set for every firmware target, including those that skip
                        // defaults below; it is cleared again for every receiver in ReceiverList
                        // near the end.
                        receiver.FirmwareUpgradeOngoing = true;
                        // Receivers reporting a FirmwareVersion below 0x50000000 skip the
                        // default-settings sequence.
                        if (receiver.FirmwareVersion < 0x50000000u)
                        { continue; }
                        // One retry budget is shared by all four steps of this receiver. Trace:
                        // the first failure drops it from 2 to 1 and repeats the same step; the
                        // second drops it to 0 and moves to the next step; after that each further
                        // failure skips its step at once, since the counter stays at or below
                        // zero.
                        int retries = 2;
                        // i walks steps 0 to 3 in order; the default branch sets it to -1, which
                        // ends the loop on the success path.
                        for (int i = 0; i != -1;)
                        {
                            ResultStatus res = new ResultStatus();
                            switch (i)
                            {
                                case 0:
                                    // Step 0 asks the receiver to save its parameters to flash,
                                    // passing a big-endian zero as the argument.
                                    res = PerformCommand(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH, AnswerWaitModeEnum.Wait,
                                        ByteOrderManager.ToBigEndian(0), false, 0);
                                    break;
                                case 1:
                                    {
                                        //Send a MeasurementStop to clear any measurement that may be in place.
                                        res = PerformCommandWithParameters(receiver, CommandGroupEnum.CONTROL_COMMANDS,
                                            CommandWithGroupsEnum.CONTROL_COMMANDS_STOP_MEASUREMENT, new uint[] { 0 }, AnswerWaitModeEnum.Wait);
                                    }
                                    break;
                                case 2:
                                    // Step 2 reapplies the receiver's own InternalChannelSetting.
                                    res = SetInternalChannels(receiver, receiver.InternalChannelSetting);
                                    break;
                                case 3:
                                    // Step 3 queries the startup status and is the last real step
                                    // before the default branch.
                                    res = PerformCommand(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_STARTUP_STATUS, AnswerWaitModeEnum.Wait);
                                    break;
                                default:
                                    i = -1;
                                    break;
                            }
                            if (res.IsSuccess)
                            {
                                if (i != -1)
                                {
                                    ++i;
                                }
                                continue;
                            }
                            // Queued answers are dropped, so a retried step starts with an empty
                            // answer queue.
                            _receivedAnswers.Clear();
                            if (--retries <= 0)
                            {
                                _logger.WriteLog(LogLevelEnum.Warning, $"Receiver {receiver.Name} could not apply default settings before binary upgrade!");
                                // Concatenation onto the initial null yields just the new text, so
                                // no null check is needed.
                                errorsDuringDefaultSettings += $"Receiver {receiver.Name} could not apply default settings before binary upgrade!\n";
                                ++i;
                            }
                        }
                    }
                }
                else
                {
                    // It's an FPGA update
                    // Let's check that the file's version is valid. We take it from the filename, expecting the format
                    // fpgafile_11.bin, where 11 is to compare against the FPGA version read from the receivers.
                    // At the moment, only the family is compared, not the full version
                    string fpgaver = Path.GetFileNameWithoutExtension(fileName);
                    // Fewer than four characters cannot hold two hex digits of family plus two of
                    // revision.
                    if (fpgaver.Length < 4)
                    {
                        result.SetError(ErrorCodesCommonEnum.GenericError, "The file for Fpga update must contain a family name and revision");
                    }
                    else
                    {
                        if (fpgaver.Length > 4)
                        {
                            // Only the last four characters count. Example: "fw_2A05" becomes
                            // "2A05", giving family 0x2A (42) and revision 0x05 (5).
                            fpgaver = fpgaver.Substring(fpgaver.Length - 4, 4);
                        }
                        string hexPart = fpgaver.Substring(2, 2);
                        fpgaver = fpgaver.Substring(0, 2);
                        uint fpgaversion = 0;
                        uint fpgaTestID = 0;
                        try
                        {
                            // A parse failure is swallowed and leaves the value at 0; a zero
                            // revision is then reported as uninterpretable below.
                            fpgaversion = Convert.ToUInt32(hexPart, 16);
                            fpgaTestID = Convert.ToUInt32(fpgaver, 16);
                        }
                        catch { }
                        if (fpgaversion > 0)
                        {
                            for (int i = 0; i < receiversToUpdate.Count; i++)
                            {
                                // The family is bits 8 to 15 of the receiver's FPGAversion; for
                                // example, 0x2A11 gives 0x2A, which matches the file in the
                                // example above.
                                UInt32 anfpgaTestID = (receiversToUpdate[i].FPGAversion & 0xff00) >> 8;
                                if (anfpgaTestID != fpgaTestID)
                                {
                                    // The i-- keeps the index right after removal, so the element
                                    // shifted into this slot is checked next.
                                    receiversToUpdate.RemoveAt(i--);
                                }
                            }
                            if (!receiversToUpdate.Any())
                            {
                                result.SetError(ErrorCodesCommonEnum.GenericError, "There are no receivers which has the same FPGA family as the selected fpga file. Update aborted!");
                            }
                        }
                        else
                        {
                            result.SetError(ErrorCodesCommonEnum.GenericError, "The revision cannot be interpretated. Revision number from file:" + hexPart);
                        }
                    }
                    // This return comes before the transfer's try block, so the finally below is
                    // not reached on this path.
                    if (result.IsError)
                    {
                        return result;
                    }
                }

                // Keyed by the receiver's index in receiversToUpdate. An entry holds the status
                // that ended that receiver's transfer, and its presence excludes the receiver from
                // the upgrade order and reports it at the end.
                var payloadSizeToPacketNoMap = new Dictionary<int, StatusMessageEnum>();
                // Now do the upgrade.
                EnableKeepAliveChecks = false;
                // Keep-alive checks were just switched off; the finally block switches them back
                // whatever happens in here.
                try
                {
                    // Packet type 1 marks firmware and 2 marks FPGA in legacy packets.
                    ushort packetType = (ushort)(updateType == UpdateBinaryTypeEnum.Firmware ? 1 : 2);
                    FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                    Dictionary<IReceiverInfo, BinaryUpdateStatus> receiverStatus = new Dictionary<IReceiverInfo, BinaryUpdateStatus>(); ;

                    foreach (var receiver in receiversToUpdate)
                    {
                        var length = stream.Length;
                        // Payload per packet is 508 bytes for the new command structure and 930
                        // for legacy. Example: a 100000-byte file gives ceil(196.85) = 197 packets
                        // at 508 and ceil(107.53) = 108 at 930.
                        var payloadSize = receiver.IsNewCommandStructureSupportedForBinaryUpgrade ? 508 : 930;
                        receiverStatus.Add(receiver, new BinaryUpdateStatus { TotalPackets = (int)Math.Ceiling((double)length / payloadSize), PacketsSent = 0 });
                    }
                    int bytesRead = 0;
                    // The buffer is enlarged to the exact file length only when the file exceeds
                    // 400000 bytes.
                    if (stream.Length > buffer.Length)
                    {
                        buffer = new byte[stream.Length];
                    }
                    int chunk;
                    // Read may return fewer bytes than asked, so the loop continues until the
                    // buffer is full or Read returns 0 at end of file; either way bytesRead ends
                    // as the file length.
                    while (bytesRead < buffer.Length && (chunk = stream.Read(buffer, bytesRead, buffer.Length - bytesRead)) > 0)
                    {
                        bytesRead += chunk;
                    }
                    // An empty file skips the transfer and reports the empty-file error instead.
                    if (bytesRead > 0)
                    {
                        stream.Close();
                        bool lastPacketForBinary;
                        sbyte responseWaitsLeft;
                        bool updateHasFinished = false;
                        Answer answer = null;
                        // Each pass sends at most one packet to every unfinished receiver, so
                        // receivers advance through the file side by side; the loop ends once
                        // every CurrentFilePosition is -1.
                        do
                        {
                            bool packetFound = false;
                            for (var i = 0; i < receiversToUpdate.Count; i++)
                            {
                                var localReceiver = receiversToUpdate[i];
                                // A position of -1 marks a receiver that has finished or failed.
                                if (receiverStatus[localReceiver].CurrentFilePosition >= 0)
                                {
                                    byte[] finalBinaryUpgradePacket;
                                    if (receiversToUpdate[i].IsNewCommandStructureSupportedForBinaryUpgrade)
                                    {
                                        // A receiver with an entry in the failure map gets no more
                                        // packets.
                                        if (!payloadSizeToPacketNoMap.ContainsKey(i))
                                        {
                                            // Set before the send, so the pass counts as active
                                            // even if this packet then fails.
                                            packetFound = true;
                                            // Chunk length is the smaller of 508 and what remains.
                                            // Example: with 1200 bytes, the third packet starts at
                                            // 1016 and carries 184.
                                            finalBinaryUpgradePacket = CreatePacketForReceiverDataNewStructure(CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_FILE_TRANSFER,
                                                buffer, receiverStatus[localReceiver].CurrentFilePosition, Math.Min(508, bytesRead - receiverStatus[localReceiver].CurrentFilePosition), internalPacketNumber);
                                            // Three attempts per packet: the do-while decrements
                                            // before testing, so it runs at 3, 2 and 1. An
                                            // accepted answer sets 0, which becomes -1 and ends
                                            // the loop early.
                                            responseWaitsLeft = 3;
                                            do
                                            {
                                                answer = null;
                                                // Each attempt resends the same packet and waits for
                                                // an answer.
                                                if (SendPacketToReceiverNewStructure(finalBinaryUpgradePacket, receiversToUpdate[i].IpEndPoint,
                                                            CommandGroupEnum.SYSTEM,
                                                            CommandWithGroupsEnum.SYSTEM_FILE_TRANSFER, AnswerWaitModeEnum.Wait, out _).IsError)
                                                {
                                                    result.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Could not send packet to receiver {0}!", receiversToUpdate[i].IpEndPoint));
                                                }
                                                else
                                                {
                                                    // Only the most recent queued answer is examined for
                                                    // this attempt.
                                                    answer = _receivedAnswers.GetTail(true);
                                                    if (answer != null && answer.Status == StatusMessageEnum.Ok)
                                                    {
                                                        // Handle answer
                                                        if (answer.AnswerParameters[0] == internalPacketNumber && answer.AnswerParameters[1] == 1)
                                                        {
                                                            // An answer is accepted when parameter 0 echoes this
                                                            // pass's internalPacketNumber and parameter 1 equals
                                                            // 1.
                                                            responseWaitsLeft = (sbyte)(0);
                                                        }
                                                        else if (answer.AnswerParameters[0] != internalPacketNumber)
                                                        {
                                                            // An echo of another packet number is marked
                                                            // WrongPacketNumber, which fails the receiver unless
                                                            // a later attempt is accepted.
                                                            answer.Status = StatusMessageEnum.WrongPacketNumber;
                                                        }
                                                        else
                                                        {
                                                            // Any other value of parameter 1 with the right
                                                            // packet number marks the answer Error.
                                                            answer.Status = answer.AnswerParameters[1] == 9 ? StatusMessageEnum.Error : StatusMessageEnum.Error;
                                                        }
                                                    }
                                                }
                                            } while (--responseWaitsLeft > 0);
                                            // Only the answer from the last attempt decides; no
                                            // answer at all is recorded as Timeout.
                                            if (answer == null || answer.Status != StatusMessageEnum.Ok)
                                            {
                                                payloadSizeToPacketNoMap.Add(i, answer == null ? StatusMessageEnum.Timeout : answer.Status);
                                                eventAggregator?.GetEvent<BinaryUpdateProgressEvent>().Publish(new BinaryUpdateProgressInfo
                                                {
                                                    Receiver = localReceiver,
                                                    Progress = (double)receiverStatus[localReceiver].PacketsSent / receiverStatus[localReceiver].TotalPackets,
                                                    StateOk = false
                                                });
                                            }
                                            else
                                            {
                                                // Advances by the full 508 even for a short final
                                                // chunk, which pushes the position past bytesRead
                                                // and triggers completion below.
                                                receiverStatus[localReceiver].CurrentFilePosition += 508;
                                                ++receiverStatus[localReceiver].PacketsSent;
                                                eventAggregator?.GetEvent<BinaryUpdateProgressEvent>().Publish(new BinaryUpdateProgressInfo
                                                {
                                                    Receiver = localReceiver,
                                                    Progress = (double)receiverStatus[localReceiver].PacketsSent / receiverStatus[localReceiver].TotalPackets
                                                });
                                            }
                                            // Both failure and end of file finish this receiver,
                                            // and the whole transfer ends when every receiver is
                                            // finished.
                                            if (payloadSizeToPacketNoMap.ContainsKey(i) || receiverStatus[localReceiver].CurrentFilePosition >= bytesRead)
                                            {
                                                receiverStatus[localReceiver].CurrentFilePosition = -1;
                                                if (receiverStatus.Values.All(o => o.CurrentFilePosition == -1))
                                                {
                                                    updateHasFinished = true;
                                                }
                                            }
                                        }
                                        // New-structure receivers never reach the legacy code
                                        // below, whether they sent a packet this pass or not.
                                        continue;
                                    }
                                    // The last legacy packet is the one with at most 930 bytes
                                    // left. Example: a 2000-byte file sends 930 bytes from 0, 930
                                    // from 930, then 140 from 1860 flagged as last.
                                    lastPacketForBinary = bytesRead - receiverStatus[localReceiver].CurrentFilePosition <= 930;

                                    // 39 and packetType go into the legacy packet along with this
                                    // pass's packetNumber; no answer is awaited for these packets.
                                    finalBinaryUpgradePacket = CreatePacketForReceiverData(39, packetType, buffer, receiverStatus[localReceiver].CurrentFilePosition,
                                        Math.Min(930, bytesRead - receiverStatus[localReceiver].CurrentFilePosition),
                                        lastPacketForBinary, packetNumber);

                                    // A failed legacy send sets the error and reports StateOk
                                    // false, but the receiver is not put in the failure map.
                                    if (!_communicationService.SendCommand(finalBinaryUpgradePacket, receiversToUpdate[i].IpEndPoint))
                                    {
                                        result.SetError(ErrorCodesCommonEnum.GenericError, $"{MessageStringResource.Error_CouldNotSendPacketToReceiver_Text} {receiversToUpdate[i].IpEndPoint}!");
                                        eventAggregator?.GetEvent<BinaryUpdateProgressEvent>().Publish(new BinaryUpdateProgressInfo { Receiver = localReceiver, Progress = (double)receiverStatus[localReceiver].PacketsSent / receiverStatus[localReceiver].TotalPackets, StateOk = false });
                                    }
                                    else
                                    {
                                        packetFound = true;
                                        ++receiverStatus[localReceiver].PacketsSent;
                                        eventAggregator?.GetEvent<BinaryUpdateProgressEvent>().Publish(new BinaryUpdateProgressInfo { Receiver = localReceiver, Progress = (double)receiverStatus[localReceiver].PacketsSent / receiverStatus[localReceiver].TotalPackets });
                                    }
                                    // The position advances whether or not the send succeeded.
                                    receiverStatus[localReceiver].CurrentFilePosition += 930;
                                    //This means that sending the file to this receiver is complete
                                    if (receiverStatus[localReceiver].CurrentFilePosition >= bytesRead)
                                    {
                                        receiverStatus[localReceiver].CurrentFilePosition = -1;
                                        if (receiverStatus.Values.All(o => o.CurrentFilePosition == -1))
                                        {
                                            updateHasFinished = true;
                                        }
                                    }
                                }
                            }
                            packetNumber++;
                            // Both counters step once per pass, so every receiver gets the same
                            // number for the same chunk. The ushort wraps only after 65535 passes,
                            // about 33 MB at 508 bytes per packet.
                            internalPacketNumber++;
                            // The 20 ms pause runs only when work remains and this pass sent
                            // something.
                            if (!updateHasFinished && packetFound)
                            {
                                System.Threading.Thread.Sleep(20);
                            }
                        }
                        while (!updateHasFinished);

                        // Now, tell the receiver to accept it, respond OK/Not OK and then reboot.
                        CommandWithGroupsEnum cmd = updateType == UpdateBinaryTypeEnum.Firmware ?
                            CommandWithGroupsEnum.SYSTEM_UPGRADE_FIRMWARE :
                            CommandWithGroupsEnum.SYSTEM_UPGRADE_FPGA;
                        // Set when any new-structure receiver is ordered to upgrade, so answers
                        // are awaited only in that case.
                        bool anyReceiverUsingChannel87 = false;
                        for (var i = 0; i < receiversToUpdate.Count; i++)
                        {
                            // Failed receivers get no upgrade order; they are reported from the
                            // map further down.
                            if (payloadSizeToPacketNoMap.ContainsKey(i))
                            {
                                continue;
                            }
                            // Only new-structure receivers get an explicit upgrade command here;
                            // legacy receivers received the lastPacketForBinary flag with their
                            // final packet.
                            if (receiversToUpdate[i].IsNewCommandStructureSupportedForBinaryUpgrade)
                            {
                                anyReceiverUsingChannel87 = true;
                                _logger.WriteLog(LogLevelEnum.Info, $"Sending file successful. Ordering update on {receiversToUpdate[i].Name} using new structure");
                                // WaitAndIgnoreAnswer sends the order without reading a reply
                                // here; replies are collected afterwards by WaitForAnswers.
                                var z = CreateAndSendPacketForReceiverNewStructure(receiversToUpdate[i], CommandGroupEnum.SYSTEM, cmd, AnswerWaitModeEnum.WaitAndIgnoreAnswer);
                                if (z.IsError)
                                {
                                    result.SetError(ErrorCodesCommonEnum.GenericError, string.Format(MessageStringResource.Error_FailedToUpgradeSpecificReceiverWithReason_String,
                                            receiversToUpdate[i].SerialNumber, z.Error) + '\n');
                                }
                            }
                        }

                        if (anyReceiverUsingChannel87)
                        {
                            // Collects answers to the upgrade orders, passing 3000 as its limit; s
                            // carries any reason text.
                            var z = WaitForAnswers(3000, out string s, true);
                            switch (z)
                            {
                                case StatusMessageEnum.Ok:
                                    break;
                                case StatusMessageEnum.Error:
                                    result.SetError(ErrorCodesCommonEnum.GenericError, MessageStringResource.Error_FailedToUpgradeOneOrMoreReceivers_Text +
                                        "\n" + s);
                                    break;
                                default:
                                    // A Timeout counts as success and its text is discarded. Other
                                    // statuses set an error only when they come with reason text,
                                    // which is then reported as a firmware or FPGA failure.
                                    if (z == StatusMessageEnum.Timeout)
                                    {
                                        s = null;
                                        z = StatusMessageEnum.Ok;
                                    }
                                    else if (!string.IsNullOrEmpty(s))
                                    {
                                        result.SetError(ErrorCodesCommonEnum.GenericError, string.Format(
                                            MessageStringResource.Error_FailedToUpgradeReceiverWithReason_String,
                                            cmd == CommandWithGroupsEnum.SYSTEM_UPGRADE_FIRMWARE ?
                                            MessageStringResource.Firmware_Text : MessageStringResource.FPGA_Text, s));
                                    }
                                    break;
                            }
                        }

                        // Each failed receiver adds its serial number and the status from the map;
                        // the index is still valid because the list is not changed after FPGA
                        // filtering.
                        if (payloadSizeToPacketNoMap.Count > 0)
                        {
                            foreach (var p in payloadSizeToPacketNoMap)
                            {
                                result.SetError(ErrorCodesCommonEnum.GenericError, string.Format(MessageStringResource.Error_FailedToUpgradeSpecificReceiverWithReason_String, receiversToUpdate[p.Key].SerialNumber, p.Value) + '\n');
                            }
                        }
                    }
                    else
                    {
                        // Reached when the file held no bytes.
                        result.SetError(ErrorCodesCommonEnum.GenericError, MessageStringResource.Error_CouldReadBinaryFile_ButEmpty_Text + '\n');
                    }
                    // Any error gathered above is logged once here.
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        _logger.WriteLog(LogLevelEnum.Error, result.Error);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions, such as a missing file when FileStream opens it, end the attempt
                    // with their message appended to the upgrade error text.
                    result.SetError(ErrorCodesCommonEnum.GenericError, $"{MessageStringResource.Error_UpgradeDuringUpgrade_Text}:{e.Message}");
                    _logger.WriteLog(LogLevelEnum.Error, result.Error, e);
                }
                finally
                {
                    // Raised on every exit from the try block, success or failure; the args start
                    // as Error like the stop request, and keep-alive checks are switched back on
                    // right after.
                    MeasureEventArgs e = new MeasureEventArgs(MeasureStartAndStopStatesEnum.StartMeasure, SuccessEnum.Error);
                    _eventAggregator?.GetEvent<MeasureStartStopEvent>()?.Publish(e);
                    StartAndStopMeasureProgressEvent?.Invoke(MeasureStartAndStopStatesEnum.StartMeasure, e);
                    EnableKeepAliveChecks = true;
                }
                // Iterates a copy of ReceiverList; every receiver in it is reset, not just the
                // updated ones.
                foreach (IReceiverInfo rec in new List<IReceiverInfo>(ReceiverList))
                {
                    rec.FirmwareUpgradeOngoing = false;
                }
            }
            if (result.IsSuccess)
            {
                // On success both receiver lists are emptied, so neither keeps the receivers as
                // they were before the upgrade.
                _project.ReceiverList.Clear();
                _detectedReceivers.Clear();
            }
            return result;
        }
    }
}
