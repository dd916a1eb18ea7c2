/*
 * Central table of fixed and adjustable settings: compile-time constants for file extensions,
 * keyword strings written into files, limits, timeouts, thresholds and format strings, followed by
 * mutable static fields for colours, icon paths, file-format values and the current unit system.
 * The unit-string properties read UnitSystem on every access, so assigning that field changes
 * their results at once. The folder properties rebuild their paths from the user's roaming
 * application-data folder each time they are read and create nothing on disk.
 * MaximumRangeForBitMode turns a sample bit mode into the largest raw value range, reusing
 * ReceiverIdMixed as the all-ones mask.
 */
using System.IO;

namespace QuadaLor.Core
{
	public static class Constants
	{
		#region Public Fields
		public const double AutomaticDirectionMinimumDetectionDistance = 0.05; //in [m]
		public const string AntennaSeparationWordForFiles = "ANTENNA SEPARATION";
		public const int ArrowLengthToArrayWidthFactorMapView = 2;
		public const int AutoconfigSamplesBeforeFirstArrival = 32; // data shift in autoconfig
		public const int BorderLengthToArrayWidthFactorMapView = 20;
		public const int BufferLengthForReceivedMeasureData = 500;//NOTE: Lowered because it seems to improve repeatablity
		public const int CalibrationValueStacks = 50;
		public const int CalibrationValueRuns = 128;
		public const int CalibrationValueSamples = 1024;
		public const string CenterFileExtension = "ccc";
		public const string ChannelConfigExtension = "chc";
		public const string ChannelOrderFileExtension = "ord";
		public const string CombinedDataFileExtension = "ipr";
		public const string CombinedHeaderFileExtension = "iph";
		public const string CombinedLineMapObjectFileExtension = "lobj";
		public const string CombinedPointMapObjectFileExtension = "pobj";
		public const string CombinedPositionFileExtension = "pos";
		public const string CoordinateTraceInfoForGpsFileExtension = "cor";
		public const string CoordinateTraceInfoForTotalStationFileExtension = "tsp";
		/// <summary>
		/// 0x00000008 has only bit 3 set, so ANDing a status word with it keeps just that bit; e.g.
		/// 0x0000000C &amp; 0x8 = 0x8.
		/// </summary>
		public const uint ClockFpgaStatusFlag = 0x00000008; // LSB 3 = Clk stats, bit 0 is 'Locked' status
		public const int DefaultEthernetPort = 1365;
		/// <summary>
		/// 0x00000FA0 is 4000 in decimal, roughly one eighth of the 32767 positive full scale of a
		/// signed 16-bit sample.
		/// </summary>
		public const int DefaultThresholdFor16bit = 0x00000FA0; // 0x00004000 is half scale of 16 signed value : 4000;
		public const int DefaultThresholdFor32bit = 100000000; // It seems that peak amplitude can peor out around 4-500.000.000 at high gain in low noise situation
		public const char DelimiterChar = '\t';
		/// <summary>
		/// Offsets are separated by a space, while DelimiterChar separates other file fields with a
		/// tab.
		/// </summary>
		public const char DelimiterCharForOffsets = ' ';
		/// <summary>
		/// Multiply meters by this to get feet; 1 m is 3.280839895 ft because one foot is exactly
		/// 0.3048 m. CoreService keeps its own slightly shorter factor for its conversions.
		/// </summary>
		public const double FactorMeterToFeet = 3.280839895;
		public const uint FactoryDefaultStacks = 512;
		public const string FormatForDateAndTime = "yyyy-MM-dd HH:mm";
		/// <summary>
		/// Time is written with a colon before the milliseconds, e.g. 14:05:09:042, rather than the
		/// usual dot.
		/// </summary>
		public const string FormatForTimeWithMilliseconds = "HH:mm:ss:fff";
		/// <summary>
		/// The F specifiers make the fractional digits optional during parsing, so text written
		/// with the three-digit fff format above still parses, as does text with up to six digits.
		/// </summary>
		public const string FormatForTimeParseWithMilliseconds = "HH:mm:ss:FFFFFF";
		public const string GpsDataFileExtension = "gps";
		public const string MapObjectDefinitionFileName = "ObjectFeatureDefinitions.cnf";
		public const float MaxButtonContentPercetage = 0.8f;
		public const int MaxBorderLengthForDirectionMapView = 15;
		public const int MaxNumberOfSamples = 2047; // for 160MHz specification
		public const int MaxEthernetBufferChunkSize = 1470;
		/// <summary>
		/// 8388608 bytes is 8 × 1024 × 1024, i.e. 8 MiB.
		/// </summary>
		public const int MaxEthernetIncomingBufferSize = 8388608;
		public const int MaximumNumberOfUnfinishedTraces = 30;
		public const int MaximumCompletedTracesInMemory = 3000; // in files the mem limit is 3000
		public const double MaximumTimeGainValue = 0.2;
		public const int MaximumTotalStationTraceCachedBeforeWrite = 30;
		public const int MaximumTraceCachedBeforeWrite = 200;
		public const int MaximumDelayAdjustmentForAutomaticCalibration = 800;
		public const int MinimumDelayAdjustmentForAutomaticCalibration = 620; // NOTE: fixed to safe value, used to be 182
		public const int MinimumIntervalBetweenInternalGpsCommunication = 2000;
		public const double MinimumAllowedChannelSpacing = 0.02; // in [m]
		public const int MinimumAllowedWheelTriggerIntervalPulses = 2;
		public const double MinimumAmplitudeForTrace16bitForFirstArrival = 750.0;
		public const double MinimumDetectedSignalFactor = 0.05; //used to set threshold in coordinator.Signals property
		public const double MinimumDistanceBetweenCoordinatesInMap = 0.02; // 20mm
		public const double MinimumDistanceToMeasure = 0.02; //20mm
		public const int MinimumWidthForSingleTrace = 140; // NOTE: This was 400 earlier, Is it better to let user willfully do a larger measure??
		public const int NumberOfCalibrationValues = 10;
		public const int NumberOfSamplesOnEachSideToCheckForConfigurationFlaws = 1;
		public const int NumberOfTracesToCalculateCalibrationOn = 10;
		public const int NumberOfTracesToRemoveFromMemoryPerCheck = 400;
		public const string PolePositionHeightWordForFiles = "POLE POSITION HEIGHT";
		public const string ProjectFileExtension = "irp";
		public const string ReceiverCountWordInChannelConfig = "RECEIVER COUNT";
		public const string ReceiverWordInChannelConfig = "RECEIVER";
		public const string ReceiverConfigTypeWordInChannelConfig = "CONFIG";
		/// <summary>
		/// All 32 bits set, equal to uint.MaxValue; MaximumRangeForBitMode also returns it as the
		/// range for any bit mode other than 16.
		/// </summary>
		public const uint ReceiverIdMixed = 0xFFFFFFFF;
		public const int RepeatRate = 312500;
		public const int RoundedCornerRadius = 5;
		public const short SignalAndClippedSamplePositionAdjustmentLarge = 16;
		public const short SignalAndClippedSamplePositionAdjustmentSmall = 1;
		public const int SpeedWarningLevelAtStacks = 2; //NOTE: Normally  512 -> 512/(2^2) = 128, but if 640 is used as stack ->  640/(2^2) = 160 = (2^5 + 2^3)
		/// <summary>
		/// GetFirmwareVersionAsFormattedText uses this as its default cut-over: version words at or
		/// above it are split into bit fields, lower ones are shown as four hex digits.
		/// </summary>
		public const int StartFirmwareForNewStructure = 0x50000000;
		public const int StartFirmwareForNewBinaryUpgrade = 0x48001268;
		public const string TemperaturLogFileName = "Temperature.log";
		public const int TimeoutWaitForPosition = 5000;
		public const int TimeoutWaitForPositionInDebugMode = 100000;
		public const string TotalStationReferencePointsFileExtension = "pos";
		public const string TotalStationReferencePointsFileStartsWith = "Ref";
		public const string TraceAndTimeFileExtension = "time";
		public const string TraceAndBatteryLevelFileExtension = "lvl";
		public const string TraceAndWheelTicksFileExtension = "twf";
		public const int TraceHeaderLength = 24; // bytes
		public const string UtmZoneFile = "utmzone.info";
		public const string WheelConfigFileName = "wheels.cnf";
		public const string ZeroLevelSettingExtension = "zlvl";

		/// <summary>
		/// Standard serial baud rates, listed in ascending order.
		/// </summary>
		public static readonly int[] BaudRates = new int[] { 9600, 19200, 38400, 57600, 115200 };
		#endregion

		#region Public static Properties

		/// <summary>
		/// The fields from here on are static but not const, so they can be reassigned at run time
		/// and every reader sees the new value.
		/// </summary>
		public static System.Drawing.Color ColorActiveSwath = System.Drawing.Color.Red;
		public static System.Drawing.Color ColorBackgroundTouchControls = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlLightLight);
		public static System.Drawing.Color ColorBackgroundBehindTouchControls = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlDarkDark);
		public static System.Drawing.Color ColorError = System.Drawing.Color.Red;
		public static System.Drawing.Color ColorMissedInaRow = System.Drawing.Color.Orange; // yellow -> doesn't work on white background 
		public static System.Drawing.Color ColorOk = System.Drawing.Color.FromArgb(0, 255, 0);
		public static System.Drawing.Color ColorPanel = System.Drawing.Color.FromArgb(200, 0, 0);

		public static System.Drawing.Color ColorSwath = System.Drawing.Color.Blue;
		public static System.Drawing.Color ColorWarning = System.Drawing.Color.FromArgb(255, 255, 0);

		public static string DataFileExtension = "iprb";
		public static DebugLoggingLevelsEnum DebugLogLevel = DebugLoggingLevelsEnum.None;
		public static int HeaderFormatVersion = 10;
		public static string HeaderFileExtension = "iprh";
		public static int HeightLimitFor48x48Image = 54;
		public static int HeightLimitFor32x32Image = 40;
		public static int HeightLimitFor16x16Image = 20;
		public static string IconError = "images/status/error_32x32.png";
		public static string IconPositioningGps = "images/miscellaneous/satellite_32x32.png";
		public static string IconPositioningNone = "images/maps/legendnone2_32x32.png";
		public static string IconPositioningTotalStation = "images/maps/deltacolorizermap_32x32.png";
		public static string IdWordInConfigFile = "ID";
		public static int KeepAliveMaximumAge = 2500;
		public static string MapObjectFeatureCodeForMarkers = "Marker";
		public static int MapObjectUnknownColor = 0x00FF0000;
		public static string MarkerFileExtension = "mrk";
		public static double MaxArrowLengthForDirectionMapView = 3.0; // Hardcoded now
		public static int MaximumTimeSinceLastPositionMessage = 3000; // NOTE: Disabland This if we are running in debug mode??
		public static int MaximumAllowedArrays = 1;
		/// <summary>
		/// 1024 * 1024 * 5 evaluates to 5242880 bytes.
		/// </summary>
		public static int MaximumBytesToReadAtOnceFromPersitentStorage = 1024 * 1024 * 5; // about 110 traces;  || 5 MB chunks
		public static int MissedTracesInaRowBeforeError = 200;
		public static string ObjectFeatureFileExtension = "oftproj";
		public static int TimerTicksBetweenPositionUpdate = 5;
		public static int TimerTicksBetweenStatusReadingRequests = 1000; // NOTE: lowered from 2000;
		public static UnitSystemEnum UnitSystem = UnitSystemEnum.Metric;
		public static ulong VelocityGroundInMeterPerSecond = 100000000;

		/// <summary>
		/// Any unit system other than Metric yields the imperial string, here and in the two
		/// sibling unit properties.
		/// </summary>
		public static string DistanceUnitStringMeterOrFeet => UnitSystem == UnitSystemEnum.Metric ? "m" : "ft";

		public static string DistanceUnitStringMeterOrInch => UnitSystem == UnitSystemEnum.Metric ? "m" : "in";

		public static string FolderForChannelConfigurations
		{
			get
			{
				// Path.Combine joins the roaming application-data folder, a fixed subfolder and
				// ChannelConfigurations; nothing here creates the directory.
				return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Talon", "ChannelConfigurations");
			}
		}

		public static string FolderForCommonConfigurations
		{
			get
			{
				// FolderForMapObjectDefinitions returns this same path, so common configuration
				// and map object definitions share one folder.
				return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Talon");
			}
		}

		public static string FolderForWheelConfigurations
		{
			get
			{
				return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Talon", "WheelConfigurations");
			}
		}
		public static string FolderForZeroLevelSettings
		{
			get
			{
				return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Talon", "ZeroLevels");
			}
		}

		public static string FolderForMapObjectDefinitions
		{
			get
			{
				return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Talon");
			}
		}

		public static uint MaximumRangeForBitMode(byte bitMode)
		{
			// Only a bit mode of exactly 16 gives 0xFFFF (65535); every other value, 32 included,
			// gives 0xFFFFFFFF.
			return bitMode switch
			{
				16 => 0xFFFF,
				_ => ReceiverIdMixed,
			};
		}

		public static string SpeedUnitStringKphOrMph
		{
			get { return UnitSystem == UnitSystemEnum.Metric ? "kph" : "mph"; }
		}
		#endregion
	}
}
