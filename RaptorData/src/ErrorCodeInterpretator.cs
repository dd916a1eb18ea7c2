/*
 * Turns an error code and an array of extra values into a readable error message. GetErrorMessage
 * first asks VerifyAdditionalData whether the array has the length that code expects, and throws
 * if it does not. It then formats the values into the text for that code. Codes without a case
 * fall back to a resource text for an unknown error.
 */
using QuadaLor.Core;
using System;
using RaptorData.NET;

namespace RaptorData
{
    class ErrorCodeInterpretator
    {
        /// <summary>
        /// Values are read by position, so the array order must match each case: FileWriteError
        /// takes {file name, error text} and gives "Write error for file a.txt: disk full!".
        /// </summary>
        public static string GetErrorMessage(ErrorCodes errorCode, Object[] additionalData = null)
        {
            // Checking first means the indexing below runs only on arrays of the expected length;
            // a mismatch throws a plain Exception naming the code.
            if (!VerifyAdditionalData(errorCode, additionalData))
            {
                throw new Exception(string.Format("The additional data does not contain the correct number of fields. Error code:{0}", errorCode));
            }
            switch (errorCode)
            {
                case ErrorCodes.FileReadError:
                    return string.Format("In file {0}: Could not read information!", additionalData[0]);
                case ErrorCodes.FileVersionError:
                    if (additionalData != null && additionalData.Length == 1)
                        return string.Format("The file {0} contains an unsupported data format. It cannot be read! Obtain a new version of the application", additionalData[0]);
                    else
                        return "File version error. No additional data given";
                case ErrorCodes.FileWriteError:
                    return string.Format("Write error for file {0}: {1}!", additionalData[0], additionalData[1]);
                case ErrorCodes.InvalidValueRead:
                    // The three values are cast by slot, so a value of another type in a slot
                    // throws a cast exception here rather than the length exception above.
                    PropertyTypeEnum property = (PropertyTypeEnum)additionalData[0];
                    string valueString2Parse = (string)additionalData[1];
                    string fileName = (string)additionalData[2];
                    // A null or empty file name drops the "File:" part, giving e.g. "Parse error
                    // when parsing property X. Value to parse:abc".
                    if (string.IsNullOrEmpty(fileName))
                    {
                        return string.Format("Parse error when parsing property {0}. Value to parse:{1}", property, valueString2Parse);
                    }
                    else
                    {
                        return string.Format("Parse error when parsing property {0}. Value to parse:{1}. File:{2}", property, valueString2Parse, fileName);
                    }
                case ErrorCodes.ProjectSettingsCouldNotBeWritten:
                    object exceptionMessage = additionalData[0];
                    return string.Format("Settings could not be written. Error message:{0}", exceptionMessage);
                // Codes with no case here ignore any extra data.
                default:
                    return MessageStringResource.UnknownError_Text;
            }

        }

        /// <summary>
        /// Returns false only when the code needs a fixed count of values and the array is null or
        /// has another length. Codes needing none pass with any array, including null.
        /// </summary>
        private static bool VerifyAdditionalData(ErrorCodes errorCode, Object[] additionalData = null)
        {
            int numberOfFields = 0;
            // The counts set per code here are the lengths GetErrorMessage relies on when it
            // indexes the array.
            switch (errorCode)
            {
                case ErrorCodes.ProjectSettingsCouldNotBeWritten:
                case ErrorCodes.FileVersionError:
                    numberOfFields = 1;
                    break;
                case ErrorCodes.FileWriteError:
                case ErrorCodes.FileReadError:
                    numberOfFields = 2;
                    break;
                case ErrorCodes.InvalidValueRead:
                    numberOfFields = 3;
                    break;
                default:
                    break;
            }

            if (numberOfFields > 0)
            {
                if (additionalData == null || additionalData.Length != numberOfFields)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
