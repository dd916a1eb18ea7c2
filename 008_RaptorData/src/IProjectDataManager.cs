using System.Collections.Generic;
using QuadaLor.Core;

namespace RaptorData
{
    public interface IProjectDataManager
    {
        string CombinedDirectory { get; set; }
        ProjectInfo Project { get; set; }
        string ProjectNameFromExistingData { get; }

        /// <summary>
        /// Takes soil velocity as a double here but as an int in CreateSwath and CloseSwath.
        /// </summary>
        void CheckAndCorrectLastTrace(int swath, double soilVelocity);
        /// <summary>
        /// With removeSavedData set, the swath's stored data is discarded on close instead of kept.
        /// </summary>
        bool CloseSwath(int soilVelocity, bool writeRemainingData, out string error, bool removeSavedData = false);
        SuccessEnum CreateCoordinateAndTraceInformation(int swath, out string error);
        void CreateCenterCoordinateInfo(string directory, CoordinateTraceInfo center);
        bool CreateSwath(int soilVelocity, int swath, out string error);
        bool DeleteSwath(List<SwathInfo> swathsToDelete, out string error);
        bool DoesCombinedDirectoryExistWithFiles(string combinedDirectory);
        bool DoesCoordinateAndTraceInformationExist(int swath);
        CoordinateTraceInfo GetCenterCoordinate(string combinedDirectory);
        long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths);
        int GetTotalStationPositionDataVersion();
        int GetNextSwathNumber(out string error);
        SwathInfo GetSwathInfo(int swathNumber, out string error);
        List<SwathInfo> GetSwaths(int swathNumber, bool readTotalStationSetupPositionIndex = false);
        List<ChannelData> OpenSwath(int swathNumber, out string error, bool updateStatus = true);
        /// <summary>
        /// totalStationPositionIndex is returned alongside the list; older file versions may be
        /// reconstructed unless this is turned off.
        /// </summary>
        List<CoordinateTraceInfo> OpenCoordinateAndTraceInfo(int swathNumber, out int totalStationPositionIndex, out string error, bool readOnlyHeaderInformation = false, bool performReconstructionOnOldVersions = true);
        List<TraceTimeInfo> OpenTraceAndTimeData(int swathNumber, out string error);
        SuccessEnum PrepareCombinedDataStorage(int swath, out string error);
        List<MarkerInfo> ReadMarkers(int swath);
        SuccessEnum ReadProjectSettings(out string message, out ChannelHeaderData channelHeaderData, ProjectInfo project = null);
        TotalStationSetupList ReadTotalStationSetups(out string error);
        /// <summary>
        /// combinedDataInfo is an untyped object whose expected type depends on combinedDataType.
        /// </summary>
        bool WriteCombinedData(CombinedDataTypeEnum combinedDataType, List<ChannelData> channels, int swath, object combinedDataInfo, double distanceBetweenEachTrace, out string error);
        /// <summary>
        /// The UTM zone is stored with the coordinates so the positions can be interpreted later.
        /// </summary>
        bool WriteCombinedPositionData(int swath, int totalStationPositionIndex, CoordinateTraceInfoListAndProperties coordinateList, string utmZone, out string error);
        bool WriteGpsData(GpsData gpsData);
        bool WriteTotalStationInfo(uint traceNumber, TotalStationData totalStationData, out string error);
        /// <summary>
        /// The channel is chosen by index rather than by a ChannelData object, unlike
        /// IChannelDataManager.WriteTrace.
        /// </summary>
        WriteTraceResultEnum WriteTrace(TraceData trace, int channelIndex);
        bool WriteTraceNumberAndTime(uint traceNumber, System.DateTime time);
        bool WriteTraceNumberAndTimeList(int swathNumber, List<TraceTimeInfo> traceTimeList, out string error);
        /// <summary>
        /// A marker is tied only to a trace number, so markers follow the trace numbering of the
        /// swath.
        /// </summary>
        bool WriteMarkerData(uint traceNumber);
        bool WriteObjectFeatures(MapObjectList objectList, bool forCombinedData, out string error);
        bool WriteProjectSettings(out string error);
        bool WriteTotalStationSetups(out string error);
    }
}
