/*
 * Contract for a project's stored data: project settings, swaths and their channel traces, GPS and
 * total station position data, markers, map objects and the combined output directory. A swath is
 * created, filled through trace, time, position and sensor writers, then closed, while combined
 * data is prepared per swath and written by CombinedDataTypeEnum kind. Several writers, such as
 * WriteTraces, WriteGpsData and WriteGpsRaw, take no swath number, unlike OpenSwath and the
 * readers. Results come back as bool, SuccessEnum or ResultStatus, often with an error string.
 */
using System.Collections.Generic;
using QuadaLor.Core;

namespace RaptorData
{
    public interface IProjectDataManager
    {
        string CombinedDirectory { get; set; }
        ProjectInfo Project { get; set; }
        string ProjectNameFromExistingData { get; }

        void CheckAndCorrectLastTrace(int swath, double soilVelocity);
        /// <summary>
        /// removeSavedData is optional and defaults to false.
        /// </summary>
        ResultStatus CloseSwath(int soilVelocity, bool writeRemainingData, bool removeSavedData = false);
        SuccessEnum CreateCoordinateAndTraceInformation(int swath, out string error);
        void CreateCenterCoordinateInfo(string directory, CoordinateTraceInfo center);
        ResultStatus CreateHeaderFile(string filename, double soilVelocity);
        bool CreateSwath(int soilVelocity, int swath, bool createRawGpsFile, bool createTraceAndWheelTicksFile, out string error);
        /// <summary>
        /// Takes a list, so several swaths can be deleted in one call.
        /// </summary>
        bool DeleteSwath(List<ISwath> swathsToDelete, out string error);
        bool DoesAnySwathDataExist { get; }
        bool DoesProjectSettingsExist { get; }
        bool DoesCombinedDirectoryExistWithFiles(string combinedDirectory);
        bool DoesCoordinateAndTraceInformationExist(int swath);
        CoordinateTraceInfo GetCenterCoordinate(string combinedDirectory);
        long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths);
        int GetTotalStationPositionDataVersion();
        int GetNextSwathNumber(out string error);
        SwathInfo GetSwathInfo(int swathNumber, out string error);
        List<SwathInfo> GetSwaths(int swathNumber, bool readSwathInfo = false);
        ChannelData GetChannelDataForSwath(int swathNumber, int channelIndex);
        List<ChannelData> OpenSwath(int swathNumber, out double positionPoleHeight, out string error);
        /// <summary>
        /// The optional flags default to reading full records and to reconstructing data from older
        /// versions; the total station position index comes back beside the list.
        /// </summary>
        List<CoordinateTraceInfo> OpenCoordinateAndTraceInfo(int swathNumber, out int totalStationPositionIndex, out string error, bool readOnlyHeaderInformation = false, bool performReconstructionOnOldVersions = true);
        List<TraceTimeInfo> OpenTraceAndTimeData(int swathNumber, out string error);
        SuccessEnum PrepareCombinedDataStorage(int swath, out string error);
        List<MarkerInfo> ReadMarkers(int swath);
        void PerformTestFunction(int function);
        /// <summary>
        /// Both parameters are optional, and the result wraps header data for each channel.
        /// </summary>
        ResultStatus<List<ChannelHeaderData>> ReadProjectSettings(ProjectInfo project = null, bool assignDefaultValuesPriorToRead = true);
        TotalStationSetupList ReadTotalStationSetups(out string error);
        /// <summary>
        /// combinedDataType names the kind of data being written, while combinedDataInfo carries it
        /// untyped as an object.
        /// </summary>
        bool WriteCombinedData(CombinedDataTypeEnum combinedDataType, List<ChannelData> channels, int swath, object combinedDataInfo, double distanceBetweenEachTrace, double positionPoleHeight, out string error);
        bool WriteCombinedPositionData(int swath, int totalStationPositionIndex, CoordinateTraceInfoListAndProperties coordinateList, string utmZone, out string error);
        bool WriteGpsData(IPosData gpsData);
        void WriteGpsRaw(string nmea);
        void WriteTemperatureForReceivers();
        void WriteTraceAndBatteryVoltage(uint trace, double batteryVoltage);
        void WriteTraceAndWheelTicks(uint trace, uint wheelTicks);
        bool WriteTotalStationInfo(IPosData totalStationData, out string error);
        /// <summary>
        /// channelIndex picks the channel, and the result tells failure apart from reaching the
        /// last trace.
        /// </summary>
        WriteTraceResultEnum WriteTraces(List<TraceData> traces, int channelIndex);
        bool WriteTraceNumberAndTime(uint traceNumber, System.DateTime time);
        bool WriteTraceNumberAndTimeList(int swathNumber, List<TraceTimeInfo> traceTimeList, out string error);
        bool WriteMarkerData(MarkerInfo mi);
        bool WriteObjectFeatures(MapObjectList objectList, bool forCombinedData, out string error);
        ResultStatus WriteProjectSettings();
        bool WriteTotalStationSetups(out string error);
    }
}
