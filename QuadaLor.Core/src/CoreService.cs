/*
 * Keeps process-wide state for the core library plus a set of stateless helpers. The lists of
 * channel configurations, map object definitions and wheels are readonly references whose contents
 * the Set methods clear and refill, so anyone holding a list sees the new entries; the
 * sample-and-point-distance table and the serial port settings are instead replaced by reference.
 * A built-in table maps receiver ids to default acquisition values and per-placement antenna
 * geometry, checked once by the static constructor. The helpers convert between meters and feet,
 * interpolate or accumulate positions along coordinates ordered by trace number, format firmware
 * words and parse invariant-culture numbers.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace QuadaLor.Core
{
	public static class CoreService
	{
		#region Public fields
		public static readonly List<IChannelConfigurationForArray> DefinedChannelConfigurations = new();
		public static readonly List<MapObjectDefinition> DefinedMapObjects = new();
		public static readonly List<WheelInfo> DefinedWheels = new();

		/// <summary>
		/// Display names for each stop-bit setting; an enum value not listed here makes the indexer
		/// throw KeyNotFoundException.
		/// </summary>
		public static Dictionary<SerialPortSettings.StopBitsEnum, string> StopBitsName = new()
		{
			{ SerialPortSettings.StopBitsEnum.None, "None" },
			{ SerialPortSettings.StopBitsEnum.One, "One" },
			{ SerialPortSettings.StopBitsEnum.Two, "Two" }
		};
		#endregion

		#region Private Fields
		/// <summary>
		/// The two conversion methods below use this value, not Constants.FactorMeterToFeet
		/// (3.280839895).
		/// </summary>
		private const double _meterToFeetFactor = 3.2808399;
		/// <summary>
		/// Arguments are ADC frequency, antenna frequency in MHz, runs, measure depth in meters,
		/// point distance in meters and display name; each placement entry gives antenna separation
		/// and channel width. Ids 17 and 20 carry identical values. GetDefaultsForReceiverType
		/// hands out these instances themselves, so changes made by a caller persist for the rest
		/// of the process.
		/// </summary>
		private static readonly Dictionary<uint, DefaultsPerReceiverId> _defaultsPerReceiverIdInfo = new()
		{
			{
				DefaultsPerReceiverId.RaptorIdOneCh17,
				new DefaultsPerReceiverId(160000000, 170, 12, 5, 0.08, "Raptor 17")
				{
					PropertiesPerPlacementType = new List<DefaultsPerReceiverId.PropertyPerPlacementType>
					{
						new(ArrayPlacementTypeEnum.Inline, 0.4f, 0.2),
						new(ArrayPlacementTypeEnum.Perpendicular, 0.4f, 0.3),
					}
				}
			},
			{
				DefaultsPerReceiverId.RaptorId4ChPlus17,
				new DefaultsPerReceiverId(160000000, 170, 12, 5, 0.08, "Raptor 17")
				{
					PropertiesPerPlacementType = new List<DefaultsPerReceiverId.PropertyPerPlacementType>
					{
						new(ArrayPlacementTypeEnum.Inline, 0.4f, 0.2),
						new(ArrayPlacementTypeEnum.Perpendicular, 0.4f, 0.3),
					}
				}
			},
			{
				DefaultsPerReceiverId.RaptorId45,
				new DefaultsPerReceiverId(160000000, 450, 32, 5, 0.04, "Raptor 45")
				{
					PropertiesPerPlacementType = new List<DefaultsPerReceiverId.PropertyPerPlacementType>
					{
						new(ArrayPlacementTypeEnum.Inline, 0.25f, 0.084),
						new(ArrayPlacementTypeEnum.Perpendicular, 0.122f, 0.117),
					}
				}
			},
			{
				DefaultsPerReceiverId.RaptorId80,
				new DefaultsPerReceiverId(160000000, 800, 64, 2.5, 0.02, "Raptor 80")
				{
					PropertiesPerPlacementType = new List<DefaultsPerReceiverId.PropertyPerPlacementType>
					{
						new (ArrayPlacementTypeEnum.Inline, 0.18f, 0.0548),
						new (ArrayPlacementTypeEnum.Perpendicular, 0.17f, 0.074),
					}
				}
			},
			{
				DefaultsPerReceiverId.RaptorId160,
				new DefaultsPerReceiverId(160000000, 1600, 128, 1.25, 0.01, "Raptor 160")
				{
					PropertiesPerPlacementType = new List<DefaultsPerReceiverId.PropertyPerPlacementType>
					{
						new(ArrayPlacementTypeEnum.Inline, 0.092f, 0.036),
						new(ArrayPlacementTypeEnum.Perpendicular, 0.072f, 0.046),
					}
				}
			}
		};

		/// <summary>
		/// Starts empty and is replaced wholesale by SetDefaultSamplePerRatorSystemType; the getter
		/// tolerates it being set to null.
		/// </summary>
		private static Dictionary<uint, SampleAndDistanceInfo> _defaultSamplesAndPointDistancePerRaptorSystemType = new();
		private static SerialPortSettings _serialPortSettingsForExternalAppliance = new(true);
		#endregion

		#region Constructor
		/// <summary>
		/// Only entries whose MeasureDepthInMeter is 0 are touched, and then both depth and point
		/// distance are overwritten by receiver id. Id 20 and any other unlisted id fall to the
		/// default arm, giving 2.5 m and 0.04 m.
		/// </summary>
		static CoreService()
		{
			// make sure default depths and point distance is valid
			foreach (KeyValuePair<uint, DefaultsPerReceiverId> item in _defaultsPerReceiverIdInfo)
			{
				if (item.Value.MeasureDepthInMeter == 0)
				{
					item.Value.MeasureDepthInMeter = item.Key switch
					{
						DefaultsPerReceiverId.RaptorIdOneCh17 => 5,
						DefaultsPerReceiverId.RaptorId45 => 5,
						DefaultsPerReceiverId.RaptorId80 => 2.5,
						DefaultsPerReceiverId.RaptorId160 => 1.25,
						_ => 2.5,
					};
					item.Value.MeasurePointDistanceInMeter = item.Key switch
					{
						DefaultsPerReceiverId.RaptorIdOneCh17 => 0.08,
						DefaultsPerReceiverId.RaptorId45 => 0.04,
						DefaultsPerReceiverId.RaptorId80 => 0.02,
						DefaultsPerReceiverId.RaptorId160 => 0.01,
						_ => 0.04,
					};
				}
			}
		}
		#endregion

		#region Public properties
		public static SerialPortSettings SerialPortSettingsForExternalAppliance { get => _serialPortSettingsForExternalAppliance; }
		#endregion

		#region Public static methods

		/// <summary>
		/// Replaces the stored reference; the previous settings object is no longer returned by
		/// SerialPortSettingsForExternalAppliance.
		/// </summary>
		public static void AssignSerialPortSettings(SerialPortSettings settings)
		{
			_serialPortSettingsForExternalAppliance = settings;
		}

		/// <summary>
		/// Converts a length to meter from a length that is meter or feet
		/// </summary>
		/// <param name="unitSystem">Indicates which unit system the distanceInUnitSystem is in</param>
		/// <param name="distanceInUnitSystem">The distance in either meter or feet</param>
		/// <returns>A distance always in Meter</returns>
		public static double ConvertToMeterFromMeterOrFeet(UnitSystemEnum unitSystem, double distanceInUnitSystem)
		{
			// Any unit system other than Metric is treated as feet; e.g. 10 ft / 3.2808399 ≈ 3.048
			// m.
			return unitSystem switch
			{
				UnitSystemEnum.Metric => distanceInUnitSystem,
				_ => distanceInUnitSystem / _meterToFeetFactor,
			};
		}

		/// <summary>
		/// Converts a length to feet - or maintains meter - from a length that is always in meter
		/// </summary>
		/// <param name="unitSystem">Indicates which unit system is to be used</param>
		/// <param name="distanceInMeters">The distance always in Meter</param>
		/// <returns>A distance in either meter or feet</returns>
		public static double ConvertToMeterOrFeetFromMeter(UnitSystemEnum unitSystem, double distanceInMeters)
		{
			// Inverse of the method above: 3.048 m becomes about 10 ft for any non-Metric system.
			return unitSystem switch
			{
				UnitSystemEnum.Metric => distanceInMeters,
				_ => distanceInMeters * _meterToFeetFactor,
			};
		}
		/// <summary>
		/// Get a coordinate from a coordinate list
		/// </summary>
		/// <param name="traceNumber">The trace number for this position</param>
		/// <param name="coordinates">The coordinate trace infos - all of them</param>
		/// <returns>A CoordinateTraceInfo that is closest to or equal to given TraceNumber</returns>
		public static CoordinateTraceInfo GetCoordinateForTraceNumber(uint traceNumber, List<CoordinateTraceInfo> coordinates)
		{
			// Finds the first coordinate at or past the trace, which relies on the list being
			// ascending by TraceNumber. No match, i.e. the trace lies beyond the last coordinate,
			// returns null.
			int index = coordinates.FindIndex(o => o.TraceNumber >= traceNumber);
			if (index >= 0)
			{
				// An exact match is returned as the list's own instance. A first match at index 0
				// that is not exact means the trace precedes every coordinate, and the method
				// returns null instead of extrapolating. An interpolated result is a new object on
				// which only the three axes are assigned.
				CoordinateTraceInfo greater = coordinates[index];
				CoordinateTraceInfo targetCoordinate;
				if (greater.TraceNumber == traceNumber)
				{
					return greater;
				}
				else if (index > 0)
				{
					targetCoordinate = coordinates[index - 1];// lesser
					// Interpolates each axis as step = |diff| / gap, times (trace - lesser),
					// signed by direction. Example: lesser trace 10 at Y=0, greater trace 20
					// at Y=11, trace 15 gives 11/10*5 = 5.5.
					uint fullTracesDifference = greater.TraceNumber - targetCoordinate.TraceNumber;
					CoordinateTraceInfo calcCoordinate = new();
					var difference = Math.Abs(greater.LatitudeOrY - targetCoordinate.LatitudeOrY);
					calcCoordinate.LatitudeOrY = targetCoordinate.LatitudeOrY +
						(((difference) / fullTracesDifference) * (traceNumber - targetCoordinate.TraceNumber) *
						(targetCoordinate.LatitudeOrY < greater.LatitudeOrY ? 1 : -1));
					difference = Math.Abs(greater.LongitudeOrX - targetCoordinate.LongitudeOrX);
					calcCoordinate.LongitudeOrX = targetCoordinate.LongitudeOrX +
						(((difference) / fullTracesDifference) * (traceNumber - targetCoordinate.TraceNumber) *
						(targetCoordinate.LongitudeOrX < greater.LongitudeOrX ? 1 : -1));
					difference = Math.Abs(greater.AltitudeOrZ - targetCoordinate.AltitudeOrZ);
					calcCoordinate.AltitudeOrZ = targetCoordinate.AltitudeOrZ +
						(((difference) / fullTracesDifference) * (traceNumber - targetCoordinate.TraceNumber) *
						(targetCoordinate.AltitudeOrZ < greater.AltitudeOrZ ? 1 : -1));
					targetCoordinate = calcCoordinate;
				}
				else
					targetCoordinate = null;
				if (targetCoordinate != null)
				{
					return targetCoordinate;
				}
			}
			return null;
		}

		/// <summary>
		/// Sums the absolute LatitudeOrY steps between consecutive coordinates whose TraceNumber is
		/// at most traceNumber, ignoring X and Z. If the next coordinate lies past the trace, the
		/// remainder is extrapolated with the mean distance per trace so far, total /
		/// previous.TraceNumber. Example: traces 0, 10, 20 at Y 0, 5, 12 and trace 15 give 5 plus 5
		/// × 0.5 = 7.5. Null or fewer than two coordinates give 0, and a trace past the last
		/// coordinate gets no extrapolation.
		/// </summary>
		public static double GetDistanceFromSwathStartForTraceNumber(uint traceNumber, List<CoordinateTraceInfo> coordinates)
		{
			double distanceFromSwathStart = 0;
			if (coordinates != null && coordinates.Count > 1)
			{
				CoordinateTraceInfo previous = coordinates[0];
				CoordinateTraceInfo item;
				int index = 1;
				for (; index < coordinates.Count && coordinates[index].TraceNumber <= traceNumber; index++)
				{
					item = coordinates[index];
					distanceFromSwathStart += Math.Abs(item.LatitudeOrY - previous.LatitudeOrY);
					previous = item;
				}
				if (index < coordinates.Count && coordinates[index].TraceNumber != traceNumber)
				{
					var unitDistance = previous.TraceNumber > 0 ? distanceFromSwathStart / previous.TraceNumber : 0;
					distanceFromSwathStart += (traceNumber - previous.TraceNumber) * unitDistance;
				}
			}
			return distanceFromSwathStart;
		}
		/// <summary>
		/// Get displayed firmware version as a text string
		/// </summary>
		public static string GetFirmwareVersionAsFormattedText(uint firmwareVersion, uint startFirmwareForNewStructure = Constants.StartFirmwareForNewStructure)
		{
			// Example for the new structure: 0x50123400 gives 501.234, because bits 31–20 hold
			// 0x501 and bits 19–8 hold 0x234; a nonzero low byte is appended as two hex digits, so
			// 0x50123405 gives 501.234(05).
			if (firmwareVersion >= startFirmwareForNewStructure)
			{
				// The official Gen. 3 firmware format is:
				// Firmware Generation (0-15):AntPcbRev(0-15):MajorRev(0-255):MinorRev(0-255)
				// AGGAAMMM.MMmmmmmm

				if ((firmwareVersion & 0x000000ff) != 0)
				{                               // If a revision returns the version as integers with revision a hexadecimal
					return string.Format("{0:3}.{1:X3}({2:X2})",
					(((firmwareVersion & 0xFFF00000) >> 20).ToString("X3")),
						(((firmwareVersion & 0x000FFF00) >> 8).ToString("X3")),
						(firmwareVersion & 0x000000FF));
				}
				else
				{                                                                       // If no revision returns the version as hexadecimal.
					return string.Format("{0:3}.{1:X3}",
					(((firmwareVersion & 0xFFF00000) >> 20).ToString("X3")),
					(((firmwareVersion & 0x000FFF00) >> 8).ToString("X3")));
				}

			}
			else
			{
				// Older words are shown as their last four hex digits; X4 pads short values, so
				// 0x12 becomes 0012.
				string fw = firmwareVersion.ToString("X4");
				return fw.Substring(fw.Length - 4, 4); // 0x0109F004
			}
		}

		/// <summary>
		/// Converts the ground velocity to a more intuitive presentation for humans
		/// </summary>
		/// <param name="velocityInMetersPerSecond">Velocity of the sound wave</param>
		/// <returns>Meters per microsecond</returns>
		public static int SoilVelicityAsMetersPerMicrosecond(ulong velocityInMetersPerSecond)
		{
			// Integer division truncates: 100000000 gives 100, and 1999999 gives 1.
			return (int)(velocityInMetersPerSecond / 1000000);
		}

		public static DefaultsPerReceiverId GetDefaultsForReceiverType(uint receiverId)
		{
			// Unknown ids return null; a known id returns the shared table entry, not a copy.
			return _defaultsPerReceiverIdInfo.ContainsKey(receiverId) ? _defaultsPerReceiverIdInfo[receiverId] : null;
		}

		public static Dictionary<uint, DefaultsPerReceiverId> GetDefaultsForAllReceiverTypes()
		{
			// The dictionary is new, but its values are the same DefaultsPerReceiverId objects
			// held in the static table.
			return _defaultsPerReceiverIdInfo.ToDictionary(o => o.Key, o => o.Value);
		}

		public static void SetChannelConfigurations(IList<IChannelConfigurationForArray> channelConfigs)
		{
			DefinedChannelConfigurations.Clear();
			DefinedChannelConfigurations.AddRange(channelConfigs);
		}

		public static void SetDefaultSamplePerRatorSystemType(Dictionary<uint, SampleAndDistanceInfo> samplesAndDistancePerType)
		{
			_defaultSamplesAndPointDistancePerRaptorSystemType = samplesAndDistancePerType;
		}

		public static void SetMapObjectDefinitions(IList<MapObjectDefinition> mapObjectDefinitions)
		{
			DefinedMapObjects.Clear();
			DefinedMapObjects.AddRange(mapObjectDefinitions);
		}

		public static SampleAndDistanceInfo GetDefaultSamplesAndPointDistanceForRaptorSystemType(uint receiverId)
		{
			// Checks for null because the setter stores whatever dictionary it is given; an
			// unknown id also returns null.
			if (_defaultSamplesAndPointDistancePerRaptorSystemType != null && _defaultSamplesAndPointDistancePerRaptorSystemType.ContainsKey(receiverId))
			{
				return _defaultSamplesAndPointDistancePerRaptorSystemType[receiverId];
			}
			return null;
		}

		public static void SetWheels(IList<WheelInfo> wheels)
		{
			DefinedWheels.Clear();
			// A null argument leaves the wheel list empty rather than throwing.
			if (wheels != null) DefinedWheels.AddRange(wheels);
		}
		/// <summary>
		/// Attempts to convert a string using FormatProvider of InvariantCulture and returns true if succesful
		/// </summary>
		public static bool TryConvertToDoubleFromInvariantCulture(string fieldValue, out double result)
		{
			// NumberStyles.Any accepts group separators, currency symbols, exponents and
			// parentheses, and the invariant culture fixes '.' as decimal point and ',' as group
			// separator; so "1,234.5" gives 1234.5 and "1,5" gives 15.
			return double.TryParse(fieldValue, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
		}

		#endregion

		#region Public classes
		public class SampleAndDistanceInfo
		{
			#region Public fields
			public ushort Samples;
			public double PointDistance;
			#endregion
		}
		#endregion
	}

	public class DefaultsPerReceiverId
	{
		#region Public static fields
		public const uint RaptorIdOneCh17 = 17;

		public const uint RaptorId4ChPlus17 = 20;
		public const uint RaptorId45 = 45;
		public const uint RaptorId80 = 80;
		public const uint RaptorId160 = 160;
		#endregion

		#region Public fields
		public ushort Runs;
		public long AdcFrequency;
		public uint AntennaFrequencyInMHz;
		public double MeasureDepthInMeter;
		public double MeasurePointDistanceInMeter;
		public List<PropertyPerPlacementType> PropertiesPerPlacementType;
		#endregion

		#region Constructor
		public DefaultsPerReceiverId(long adcFrequency, uint antennaFrequencyInMHz, ushort runs, double measureDepth, double pointDistance, string typeName)
		{
			AdcFrequency = adcFrequency;
			AntennaFrequencyInMHz = antennaFrequencyInMHz;
			Runs = runs;
			ReceiverTypeName = typeName;
			MeasureDepthInMeter = measureDepth;
			MeasurePointDistanceInMeter = pointDistance;
		}
		#endregion

		#region Public properies
		/// <summary>
		/// Returns the first entry with the requested placement, or null when none matches.
		/// </summary>
		public PropertyPerPlacementType this[ArrayPlacementTypeEnum placementType]
		{
			get
			{
				return PropertiesPerPlacementType.FirstOrDefault(o => o.PlacementType == placementType);
			}
		}
		public string ReceiverTypeName { get; private set; }
		#endregion

		#region Public classes
		public class PropertyPerPlacementType
		{
			#region Public fields
			public ArrayPlacementTypeEnum PlacementType;
			public float AntennaSeparation;
			public double ChannelWidth;
			#endregion

			#region Constructor

			public PropertyPerPlacementType(ArrayPlacementTypeEnum placementType, float antennaSeparation, double channelWidth)
			{
				PlacementType = placementType;
				AntennaSeparation = antennaSeparation;
				ChannelWidth = channelWidth;
			}
			#endregion
		}
		#endregion
	}

	public struct PointD
	{
		#region Public fields
		public static PointD Empty = new(0, 0);
		public double X;
		public double Y;
		#endregion

		#region Constructor
		public PointD(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}
		#endregion
	}

	public class ArraySizeProperty
	{
		#region Public fields
		public readonly double Width;
		public readonly PointD LowerLeftCornerPositionFromCoordinateCenter;
		public double BearingFromCenterToLowerLeftCornerInAngularDegrees;
		public readonly double Ydisplacement;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor used to display overview ofarray shown in maps.
		/// </summary>
		public ArraySizeProperty(double width, double yDisplacement, PointD lowerLeftCornerPositionFromCoordinateCenter)
		{
			Width = width;
			LowerLeftCornerPositionFromCoordinateCenter = lowerLeftCornerPositionFromCoordinateCenter;
			Ydisplacement = yDisplacement;
			// Atan2 with Y negated turns the corner offset into a bearing in degrees between -180
			// and 180; e.g. a corner at (-1, -1) gives atan2(1, -1) = 135°.
			BearingFromCenterToLowerLeftCornerInAngularDegrees = (Math.Atan2(-LowerLeftCornerPositionFromCoordinateCenter.Y, LowerLeftCornerPositionFromCoordinateCenter.X) * 180 / Math.PI);
		}
		#endregion
	}
}
