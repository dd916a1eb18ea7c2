using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuadaLor.Core.NET;
using Prism.Events;

namespace QuadaLor.Core
{
    /// <summary>
    /// A measurement project, covering channels, swaths, markers, positioning and the trace files
    /// on disk.
    /// </summary>
    public interface IProject
    {
        /// <summary>
        /// Reports the array index together with its new status.
        /// </summary>
        event Action<int, ArrayStatusEnum> ArrayStatusChanged;

        /// <summary>
        /// Reports the new channel status together with the channel index.
        /// </summary>
        event Action<ChannelStatusEnum, int> ChannelStateChangedEvent;

        event Action ChannelsUpdatedEvent;

        event Action MeasureCompleted;

        event Action ProjectDirectoryChangedEvent;

        event Action<string> PropertyChangedEvent;

        /// <summary>
        /// Bit mode
        /// </summary>
        byte BitMode { get; set; }

        /// <summary>
        /// Gate checked before starting a measurement.
        /// </summary>
        bool CanMeasureStart { get; set; }

        IChannelConfigurationForArray ChannelConfiguration { get; set; }

        /// <summary>
        /// Number of channels stored for the swath that is currently open.
        /// </summary>
        int ChannelCountForCurrentSwath { get; }

        /// <summary>
        /// Number of channels belonging to receivers that are connected now, which may differ from
        /// the current swath's count.
        /// </summary>
        int ChannelCountForConnectedChannels { get; }

        bool CollectTraces { get; set; }

        /// <summary>
        /// Gets the count of coordinates received
        /// </summary>
        int CoordinateCountReceived { get; }

        /// <summary>
        /// Gives a settings of current coordinate orientation for total station. I.e. in 2d coords
        /// to show relative locations lon = X, lat = Y
        /// </summary>
        CoordinateOrientationForTotalStationEnum CoordinateOrientationForTotalStation { get; }

        uint CurrentReceiverId { get; }

        bool DeveloperMode { get; }

        bool DoesAnySwathExist { get; }

        /// <summary>
        /// Index of the array whose receiver supplies external GPS data.
        /// </summary>
        int ExternalGpsArrayIndex { get; set; }

        GpsConnectionMethodEnum GpsConnectionMethod { get; set; }

        /// <summary>
        /// True when no expected traces are still outstanding from the receivers.
        /// </summary>
        bool HasAllTracesBeenReceived { get; }

        bool HasAllTracesBeenWritten { get; }

        WheelTriggerResolutionModes WheelTriggerResolutionMode { get; set; }

        bool IsProjectActive { get; }

        MapObjectList MapObjects { get; set; }

        List<MarkerInfo> Markers { get; set; }

        /// <summary>
        /// Human name of the project
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Height of the positioning antenna pole, used to reduce measured coordinates to ground
        /// level.
        /// </summary>
        double PositionPoleHeight { get; set; }

        PositioningSystemEnum PositioningSystem { get; set; }

        /// <summary>
        /// Gets the directory of the project
        /// </summary>
        string ProjectDirectory { get; }

        IProjectStatus ProjectStatus { get; }

        IReceiverList ReceiverList { get; }

        ushort Samples { get; set; }

        /// <summary>
        /// Taken from the first channel only, so it is representative only when every channel
        /// shares one sampling frequency.
        /// </summary>
        long SamplingFrequencyFromFirstChannel { get; }

        TotalStationOutputFormatEnum TotalStationOutputFormat { get; set; }

        ITotalStationSetupList TotalStationSetups { get; set; }

        /// <summary>
        /// Traces distance of the antenna configuration - if antennas has same spacing.
        /// </summary>
        double TraceDistance { get; }

        /// <summary>
        /// Wheel distance between triggered traces, in meters.
        /// </summary>
        double TriggerDistanceInMetersForWheel { get; set; }

        /// <summary>
        /// Time between traces when the trigger is time based.
        /// </summary>
        double TriggerIntervalTime { get; set; }

        TriggerSourceEnum TriggerSourceType { get; set; }

        UnitSystemEnum UnitSystemForTotalStation { get; set; }

        /// <summary>
        /// Gets the wheel configuration
        /// </summary>
        WheelInfo WheelConfiguration { get; set; }

        DirectionEnum WheelMeasurementDirection { get; set; }

        /// <summary>
        /// Gets the zero level values
        /// </summary>
        ZeroLevelInfo ZeroLevelPerReceiver { get; }

        /// <summary>
        /// General object to store additional information to project. Upon save all public members and auto properties are saved
        /// into the current project.
        /// </summary>
        object Tag { get; set; }

        bool AddMapObject(MapObject obj, out string error);

        /// <summary>
        /// Returns the number assigned to the new marker.
        /// </summary>
        uint AddMarker(MarkerInfo marker);

        /// <summary>
        /// Copies settings from another project; used when creating a new project from an existing
        /// one.
        /// </summary>
        void AssignPropertiesFromOtherProject(IProject project);

        /// <summary>
        /// Converts the antenna separation into the number of samples by which time zero is
        /// shifted.
        /// </summary>
        int CalculateTimeZeroAdjustmentSamples(double antennaSeparation);

        ResultStatus CheckAndWriteProjectSettings();

        /// <summary>
        /// Repairs trace times of a GPS swath that step backward and rebuilds its coordinate file;
        /// message tells what was corrected or what failed.
        /// </summary>
        SuccessEnum CheckAndFixTraceTimeData(int swathNumber, out string message);

        /// <summary>
        /// A new project with this project's settings (not its receivers, channel data, markers or
        /// coordinates); with withDataManager it stores through this project's data manager.
        /// </summary>
        IProject Clone(bool withDataManager);

        /// <summary>
        /// Copies this project's channel definitions into the destination project.
        /// </summary>
        void CloneChannels(IProject destination);

        /// <summary>
        /// writeRemainingData makes buffered traces reach disk before the measurement is closed.
        /// </summary>
        ResultStatus CloseMeasure(int soilVelocity, bool writeRemainingData);

        void CreateChannelConfigFromConnectedReceivers();

        ResultStatus CreateHeaderFile(string filename);

        /// <summary>
        /// Creates new instance of this project but doesn't permanently add it to project list.
        /// </summary>
        /// <returns></returns>
        IProject CreateNew();

        /// <summary>
        /// Creates or updates channel data for connected receivers into the project
        /// </summary>
        /// <param name="removeUnused">Remove unused array indexes (e.g. if receiver 1 and 3 are connected, but 2 is missing, then remove index 2.</param>
        /// <param name="channelsLoaded">List</param>
        void CreateOrUpdateChannelDataForReceivers(bool removeUnused = true, bool channelsLoaded = false);

        /// <summary>
        /// Removes the last map object and writes the remaining ones to the project; false with an error message if the write fails.
        /// </summary>
        bool DeleteMapObject(out string error);

        /// <summary>
        /// Deletes the given swaths from disk; false with an error message if any deletion fails.
        /// </summary>
        bool DeleteSwath(List<ISwath> swathsToDelete, out string error);

        /// <summary>
        /// Entry point for each position received from the positioning service during measurement.
        /// </summary>
        void ExternalPositionReceived(IPosData position);

        IList<IChannelData> GetChannels();

        IChannelData GetChannelData(int channelIndex);

        List<IPosData> GetCoordinatesForCurrentSwathGps(int startIndex);

        List<IPosData> GetCoordinatesForCurrentSwathTotalStation(int startIndex);

        List<IPosData> GetMarkerCoordinatesForCurrentSwath(int startIndex);

        /// <summary>
        /// Returns the receiver acting as master for the given array.
        /// </summary>
        IReceiverInfo GetMasterReceiver(int arrayIndex);

        /// <summary>
        /// Converts the depth to count of samples
        /// </summary>
        /// <param name="trace">Trace data for calculation</param>
        /// <returns>Count of samples</returns>
        int GetSamplesFromDepthForProject(IProjectSettingsService settings, double depth);

        /// <summary>
        /// When readSwathInfo is true, swath details such as length are read from disk as well.
        /// </summary>
        List<ISwath> GetSwaths(int swathNumber, bool readSwathInfo = false);

        /// <summary>
        /// Reads stored traces of one channel between the start and end indexes; error is filled
        /// when reading fails.
        /// </summary>
        List<ITraceData> GetTraceData(int channelIndex, int startIndex, int endIndex, out string error);

        /// <summary>
        /// Has all data packets been received?
        /// </summary>
        /// <param name="receivedPacketsMask">Container that has packets received so far</param>
        /// <returns>True if all packets received</returns>
        bool HasAllDataPacketsBeenReceived(ushort receivedPacketsMask);

        bool IsArraysOkAndConnected();

        /// <summary>
        /// Used to ignore wheel positions that are not newer than the last one handled.
        /// </summary>
        bool IsCurrentTickPositionLater(int lastTickPosition);

        bool IsLastPositionOk(out string error);

        void MeasureStarted();

        void MeasureStopped();

        /// <summary>
        /// totalStationPositionIndex returns where total station positions begin in the returned
        /// list.
        /// </summary>
        List<CoordinateTraceInfo> OpenCoordinateAndTraceInfoForSwath(int swathNumber, out int totalStationPositionIndex, out string error);

        List<MarkerInfo> OpenMarkers(int swath);

        /// <summary>
        /// When updateCurrentSwath is false, the swath is read without becoming the current swath.
        /// </summary>
        ResultStatus OpenSwath(int swath, bool updateCurrentSwath = true);

        ResultStatus OpenSwathWithEventAsync(int swath);

        /// <summary>
        /// Before measure prepare
        /// </summary>
        /// <param name="soilVelocity">Soil velocity for the project</param>
        /// <param name="writeGpsRaw">True to write raw incomingdata from GPS</param>
        /// <param name="createTraceAndWheelTicksFile">If appliance is active, ticks are written into the file and compared in User Interface when a new trace and ticks arrive</param>
        /// <param name="virtalMode">If true, then virtual mode is on</param>
        /// <returns>True if read for measure, False if something went wrong</returns>
        bool PrepareForMeasure(int soilVelocity, bool writeGpsRaw, bool createTraceAndWheelTicksFile, bool virtalMode, out string error);

        void SaveMapObjects();

        /// <summary>
        /// Sets how many network packets make up one trace; HasAllDataPacketsBeenReceived relies on
        /// this count.
        /// </summary>
        void SetDataPacketsPerTrace(ushort packets);

        /// <summary>
        /// assignDefaultValuesPriorToRead resets the settings to defaults first, so values missing
        /// from the stored files end up as defaults.
        /// </summary>
        ResultStatus SetProjectDirectory(string directory, bool assignDefaultValuesPriorToRead);

        void SetReceiversList(IReceiverList list);

        /// <summary>
        /// Verify array that at least, it's detected. If manual mode, ask to verify static radius.
        ///
        /// Prior to calling this method, ReceiverList.Verify must pass.
        /// Without that, settings don't necessarily exist.
        /// If that doesn't pass, then don't move to verifying array.
        /// </summary>
        /// <param name="setToOk">Set array page to OK if all went well. If false, leave state as it is</param>
        /// <returns>List containing the status for each array. </returns>
        List<ArrayStatusAndMessageInfo> VerifyArray(ReceiverConfigurationModeEnum receiverMode, IFirmwareCheckerService firmwareCheckerService, bool setToOk = false);

        /// <summary>
        /// Final check before starting a measurement; positioning may be skipped only when
        /// allowMeasureWithoutPositioning is true.
        /// </summary>
        ResultStatus VerifyBeforeMeasure(ReceiverConfigurationModeEnum receiverMode, bool allowMeasureWithoutPositioning, IFirmwareCheckerService firmwareCheckerService);

        /// <summary>
        /// When all is false only markers not yet written are saved.
        /// </summary>
        void WritedMarkers(bool all);

        /// <summary>
        /// Write a new trace to trace and wheeltick file
        /// Filters traces to that file only when a live measurement is being done. File is written
        /// so that it has similar timestamps as the main trace file and marker file.
        /// </summary>
        /// <param name="trace">Trace</param>
        /// <param name="wheelTicks">Wheel ticks for that trace</param>
        void WriteTraceAndWheelTicks(uint trace, uint wheelTicks);

        /// <summary>
        /// Records a battery reading of a receiver against a trace number.
        /// </summary>
        void WriteTraceAndBatteryLevel(IReceiverInfo ri, uint trace, uint batteryLevel);

        /// <summary>
        /// Saves total station setups to the project directory; false with an error message on
        /// failure.
        /// </summary>
        bool WriteTotalStationSetups(out string error);
    }
}
