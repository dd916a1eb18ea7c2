/*
 * Turns a numeric error code and a positional array of extra values into a readable message.
 * GetErrorMessage first checks the array length against a per-code expectation in
 * VerifyAdditionalData and throws when that check fails. It then switches on the code, unboxes
 * values from fixed positions and formats them into the text. Codes without a case fall through to
 * the generic unknown-error resource string. The two overloads that take an operation result only
 * cast its stored code and extra info and forward them, so that extra info must be an object array
 * or null.
 */
using QuadaLor.Core;
using RaptorData;
using System;

namespace ReceiverManager
{
    /// <summary>
    /// Class for interpreting error codes
    /// </summary>
    static class ErrorCodeInterpretator
    {
        /// <summary>
        /// Function for getting a error message for a passed error code
        /// </summary>
        /// <param name="errorCode"> Error code to fetch a message for</param>
        /// <param name="additionalData">Additional data</param>
        /// <returns>A human readable error message</returns>
        public static string GetErrorMessage(ErrorCodes errorCode, object[] additionalData)
        {
            //Verify that the additional data is the correct type
            if (!VerifyAdditionalData(errorCode, additionalData))
            {
                // Thrown for codes that expect data when the array is null or has the wrong
                // length, so callers must pass the exact shape each code needs.
                throw new Exception($"The additional data does not contain the correct number of fields. Error code:{errorCode}");
            }
            switch (errorCode)
            {

                case ErrorCodes.CommandAborted:
                    {
                        // Position 1 must hold a boxed int and position 2 a boxed ushort, because
                        // unboxing needs the exact type; the ushort is unboxed first and then
                        // widened, so { null, 0, (ushort)0, "" } gives the numbers 0 and 0.
                        int[] commandInfo = new int[2] { (int)additionalData[1], (int)(ushort)(additionalData[2]) };
                        // A null first entry means there is no target address, which selects the
                        // shorter message below.
                        string ip = additionalData[0] == null ? null : ((System.Net.IPAddress)additionalData[0])?.ToString();
                        string errorMessage = string.Empty;
                        if (ip == null)
                        {
                            errorMessage = $"Command {commandInfo[0]}:{commandInfo[1]} aborted!";
                        }
                        else
                        {
                            errorMessage = $"Command {commandInfo[0]}:{commandInfo[1]} to {ip} aborted!";
                        }
                        // The reason is optional: a fourth entry that is empty or not a string
                        // adds nothing, while { ip, 5, (ushort)7, "busy" } yields "Command 5:7 to
                        // <ip> aborted! Reason: busy".
                        string additionalReason = additionalData[3] as string;
                        if (additionalReason != null
                            && !string.IsNullOrEmpty(additionalReason))
                        {
                            errorMessage += " Reason: "+ additionalReason;
                        }
                        return errorMessage;
                    }
                    
                case ErrorCodes.CommandNotAcknowledged:
                    // VerifyAdditionalData sets no count for this code, so the array may be null;
                    // when it is present, the first two entries are printed as two- and four-digit
                    // hexadecimal, so 10 and 300 give "0A 012C".
                    if (additionalData != null)
                    {
                        return $"Command {additionalData[0]:X2} {additionalData[1]:X4} not acknowledged!";
                    }
                    else
                    {
                        return "Command not acknowledged";
                    }
                case ErrorCodes.FirmwareTooOld:
                    return MessageStringResource.FirmwareTooOld_Text;
                case ErrorCodes.FirmwareUndetermined:
                    return "Firmware could not be determined!";
                case ErrorCodes.NonBroadcastAnswerReceived_ExpectedBroadcast:
                    return MessageStringResource.NonBroadcastAnswerReceived_ExpectedBroadcast_Text;
                case ErrorCodes.SendDataError:
                    // Position 0 must be an IPEndPoint, and its string form includes both address
                    // and port.
                    System.Net.IPEndPoint endPoint = (System.Net.IPEndPoint)additionalData[0];
                    return $"Could not send data to {endPoint}!";
                case ErrorCodes.Timeout:

                    // Verification only guarantees at least two entries, so a failed unboxing,
                    // such as an entry that is not an int, is caught and the plain message is
                    // returned instead.
                    try
                    {
                        int[] commandInfo = new int[2] { (int)additionalData[0], (int)additionalData[1] };
                        // Both numbers are printed as four hex digits, so 0 and 0 give "0000,
                        // 0000".
                        return $"Timeout when waiting for command {commandInfo[0]:X4}, {commandInfo[1]:X4}";
                    }
                    catch
                    {
                        return "Timeout";
                    }
                case ErrorCodes.TrigTraceTimeout:
                    return "Trig timed out!";
                case ErrorCodes.TwoReceiversWithSameIPDetected:
                    {
                        // Entries are the address and then the two serial numbers, matching the
                        // exact count of three required by verification.
                        System.Net.IPAddress address = (System.Net.IPAddress)additionalData[0];
                        string serial1 = (string)additionalData[1];
                        string serial2 = (string)additionalData[2];

                        return $"Two receivers with serial number {serial1} and {serial2} have the same IP address:{address}. This is not allowed!";
                    }
                case ErrorCodes.WrongChecksum:
                    return MessageStringResource.WrongChecksum_Text;
                case ErrorCodes.NoMasterReceiver:
                    return MessageStringResource.NoMasterAntennaInArray_Text;
                case ErrorCodes.NoDataReceived:
                    {
                        string serial1 = (string)additionalData[0];
                        return MessageStringResource.NoOrWrongDataReceived_Text + ". Receiver:" + serial1;
                    }
                case ErrorCodes.PropertiesLengthMismatch:
                    {
                        // Entries are ordered received count, expected count, serial, so the
                        // serial is read from the last position.
                        string serial1 = (string)additionalData[2];
                        return $"Properties received mismatch. Expected {(int)additionalData[1]}, received {(int)additionalData[0]}, for receiver {serial1}!";
                    }
                case ErrorCodes.ArrayDetectionError:
                    {
                        string serial1 = (string)additionalData[0];
                        return "Array detection error reported by " + serial1 + "!";
                    }
                case ErrorCodes.UBlox_WrongClassId:
                    {
                        // The UBlox codes have no length check, so a missing entry or one that is
                        // not a boxed byte makes the index or cast throw here rather than in
                        // verification.
                        byte classId = (byte)additionalData[0];
                        return $"Wrong class id received from UBlox: {classId}";
                    }
                case ErrorCodes.UBlox_WrongId:
                    {
                        byte id = (byte)additionalData[0];
                        return $"Wrong id received from UBlox: {id}";
                    }
                default:
                    break;
            }
            // Reached by codes without a case, including NoChannelsFound, which is length-checked
            // but not formatted.
            return MessageStringResource.UnknownError_Text;
        }
        /// <summary>
        /// Function for getting a error message for a passed error code
        /// </summary>
        /// <param name="result">Operation result that contains a error code</param>
        /// <returns>A human readable error message</returns>
        public static string GetErrorMessage<T>(OperationResult<T> result)
        {
            // AdditionalInfo is cast to object[], so the result must hold the array given to
            // SetError, or null.
            return GetErrorMessage((ErrorCodes)result.ErrorCode, (object[])result.AdditionalInfo);
        }
        /// <summary>
        /// Function for getting a error message for a passed error code
        /// </summary>
        /// <param name="result">Operation result that contains a error code</param>
        /// <returns>A human readable error message</returns>
        public static string GetErrorMessage(OperationResult result)
        {
            return GetErrorMessage((ErrorCodes)result.ErrorCode, (object[])result.AdditionalInfo);
        }

        /// <summary>
        /// Function for verifying that the additional data passed to this function
        /// contains the correct data for the error code.
        /// </summary>
        /// <param name="errorCode">Error code to check.</param>
        /// <param name="additionalData">Additional data for error code.</param>
        /// <returns></returns>
        private static bool VerifyAdditionalData(ErrorCodes errorCode, object[] additionalData = null)
        {
            // Zero means no data is required, which applies to every code not given a count below.
            int numberOfObjectsExpected = 0;
            bool equalNumberOfObj = true;
            switch (errorCode)
            {
                case ErrorCodes.SendDataError:
                    numberOfObjectsExpected = 1;
                    break;
                case ErrorCodes.Timeout:
                    // Timeout accepts at least two entries rather than exactly two, so the
                    // three-entry array built by OperationResult for timeouts passes.
                    equalNumberOfObj = false;
                    numberOfObjectsExpected = 2;
                    break;
                case ErrorCodes.CommandAborted:
                    numberOfObjectsExpected = 4;
                    break;
                case ErrorCodes.NoChannelsFound:
                    numberOfObjectsExpected = 1;
                    break;
                case ErrorCodes.NoDataReceived:
                    numberOfObjectsExpected = 1;
                    break;
                case ErrorCodes.TwoReceiversWithSameIPDetected:
                    numberOfObjectsExpected = 3;
                    break;
                case ErrorCodes.PropertiesLengthMismatch:
                    numberOfObjectsExpected = 3;
                    break;
                case ErrorCodes.ArrayDetectionError:
                    numberOfObjectsExpected = 1;
                    break;
                case ErrorCodes.FirmwareTooOld:
                case ErrorCodes.NonBroadcastAnswerReceived_ExpectedBroadcast:
                case ErrorCodes.UnknownError:
                case ErrorCodes.UBlox_WrongClassId:
                case ErrorCodes.UBlox_WrongId:
                default:
                    break;
            }
            // For example, CommandAborted with three entries fails because exactly four are
            // required, while Timeout with three passes because 3 is at least 2.
            if (numberOfObjectsExpected > 0)
            {
                if (additionalData == null
                    || ((equalNumberOfObj && additionalData.Length != numberOfObjectsExpected)
                        || (!equalNumberOfObj && additionalData.Length < numberOfObjectsExpected)))
                {
                    return false;
                }

            }
            return true;
        }
    }
}
