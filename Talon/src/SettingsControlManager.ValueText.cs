/*
 * Builds the display text shown for a settings entry, picked by a string identifier, from the
 * current Project, the external serial port settings in CoreService, the first receiver in
 * Project.ReceiverList, or an object handed in by the caller. Summary entries such as the project,
 * positioning and receiver overviews call the method again with other identifiers and join the
 * returned pieces, so changing one identifier's text also changes every overview built from it.
 * Entries describing a wheel, surface feature or channel configuration cast objectWithSetting to
 * the type they need and so depend on the caller passing that object. Identifiers not listed, and
 * some unmatched enum values, yield null, while an unlisted total station format throws.
 */
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using ReceiverManager;
using System;
using Talon.Properties;
using Talon.ViewModels;
using Resources = QuadaLor.Language.Resources;

namespace Talon
{
    public static partial class SettingsControlManager
    {
        #region GetSettingValueAsText function
        /// <summary>
        /// Returns null when no case handles the identifier. objectWithSetting is read only by the
        /// per-item cases (WheelCalibrationSetting, WheelOneDirectionalSetting, the SurfaceFeature
        /// cases, ReceiverType, ChannelArrayWidth, ChannelAntennaSeparation,
        /// ChannelArrayPlacementType). Those cases cast it directly, so a null or wrong-typed
        /// argument raises an exception there instead of returning text.
        /// </summary>
        private static string GetSettingValueAsText(string identifier, object objectWithSetting = null)
        {
            // String switch cases match exactly and are case-sensitive, so identifiers must be
            // spelled as listed here.
            switch (identifier)
            {
                // SPECIAL HELP WINDOW SETTINGS

                #region Project overview
                case "ProjectOverviewSetting":
                    string title;
                    string value;
                    // The receiver mode decides which configuration line heads the overview: the
                    // channel configuration in Normal mode, the single receiver configuration
                    // otherwise.
                    if (ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.Normal)
                    {
                        title = Resources.ChannelConfiguration_Text;
                        // Recursive call. Because it reuses the ProjectChannel case, the overview
                        // and the channel setting always show the same text.
                        value = GetSettingValueAsText("ProjectChannel");
                    }
                    else
                    {
                        title = Resources.ReceiverConfig_Text;
                        value = GetSettingValueAsText("ReceiverConfigSetting");
                    }

                        // These two recursive calls run in both modes. Since
                        // PositionOverviewSetting can reach ProjectTSFormat, an unsupported total
                        // station format makes the whole overview throw.
                        string positionOverviewValue = GetSettingValueAsText("PositionOverviewSetting");
                        string acquireOverviewValue = GetSettingValueAsText("AcquireOverviewSetting");

                        // Each part goes on its own paragraph (two newlines apart) in the form
                        // "label : value". The positioning label uses ": " with no space before
                        // the colon.
                        string report = Resources.ProjectName_Text + " : " + Project.Name +
                                        "\n\n" + title + " : " + value +
                                        "\n\n" + Resources.Positioning_Text + ": " + positionOverviewValue +
                                        "\n\n" + Resources.DataAcquisition_Text + " : " + acquireOverviewValue;
                    return report;
                #endregion

                #region Receiver Config
                case "ReceiverConfigSetting":
                    // Only the first receiver in the list is described. With an empty list a fixed
                    // English message is returned instead of a resource string.
                    if (Project.ReceiverList.Count > 0)
                    {
                        string channelConfigInfoString;

                        // Channel text comes from the ReceiverChannelSetting case, so both entries
                        // agree on left/right wording.
                        channelConfigInfoString = GetSettingValueAsText("ReceiverChannelSetting");

                        // Developer mode also shows the run count after the stack count.
                        // Stacks_Text is lower-cased, Runs_Text is not.
                        if (Project.DeveloperMode)
                            return channelConfigInfoString + "; " + Project.ReceiverList[0].Stacks + " " + Resources.Stacks_Text.ToLower() + ", " + Project.ReceiverList[0].Runs + " " + Resources.Runs_Text;

                        return channelConfigInfoString + "; " + Project.ReceiverList[0].Stacks + " " + Resources.Stacks_Text.ToLower();
                    }
                    return "No receiver connected";
                #endregion


                // REGULAR SETTINGS

                #region Communication Overview
                case "PositionOverviewSetting":
                    // Starts from the enum value's name, for example "GPS" or "TotalStation". Each
                    // branch below only appends to that name.
                    string connectionTypeString = string.Format("{0}", Project.PositioningSystem);

                    switch (Project.PositioningSystem)
                    {
                        case PositioningSystemEnum.None:
                            break;
                        case PositioningSystemEnum.TotalStation:
                            // Adds the output format in parentheses, for example "TotalStation
                            // (Trimble)". This recursion throws for any format ProjectTSFormat
                            // does not list.
                            connectionTypeString += " (" + GetSettingValueAsText("ProjectTSFormat") + ")";
                            break;
                        case PositioningSystemEnum.GPS:
                            if (Project.GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver)
                            {
                                string throughMasterReceiverString;
                                // When GPS data comes through the master receiver, the wording
                                // depends on receiver mode: "through array" text in Normal mode,
                                // "through receiver" text otherwise. Both are preceded by " - ".
                                if (ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.Normal)
                                {
                                    throughMasterReceiverString = " - " + Resources.throughArray_Text;
                                }
                                else
                                {
                                    throughMasterReceiverString = " - " + Resources.throughReceiver_Text;
                                }
                                connectionTypeString += throughMasterReceiverString;
                            }
                            else
                            {
                                // No separator is added here, so any spacing must come from the
                                // resource string itself.
                                connectionTypeString += Resources.throughPcComPortShort_Text;
                            }
                            break;
                        default:
                            break;
                    }
                    return connectionTypeString;

                // Stays null, and is returned as null, for any connection method other than the
                // two handled.
                case "GpsConnectionTypeChannel":
                    string gpsConnectionType = null;
                    switch (Project.GpsConnectionMethod)
                    {
                        case GpsConnectionMethodEnum.MasterReceiver:
                            // When no serial port settings exist, the baud rate shows as "-" and
                            // nothing is dereferenced.
                            gpsConnectionType = Resources.ThroughMasterReceiver_Text + " (" + (CoreService.SerialPortSettingsForExternalAppliance == null ? "-" : CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString()) + " " + Resources.baud_Text + ")";
                            break;
                        case GpsConnectionMethodEnum.PcSerialPort:
                            // With no settings, the port name falls back to the "none" resource
                            // text and the baud rate to "-".
                            gpsConnectionType = "PC " + (CoreService.SerialPortSettingsForExternalAppliance == null ? Resources.NoneTextWithSymbols_Text : CoreService.SerialPortSettingsForExternalAppliance.ComPortName) + " (" + (CoreService.SerialPortSettingsForExternalAppliance == null ? "-" : CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString()) + " " + Resources.baud_Text + ")";
                            break;
                    }
                    return gpsConnectionType;

                // These cases read SerialPortSettingsForExternalAppliance directly, with no null
                // check.
                case "CommunicationComPortSetting":
                    return CoreService.SerialPortSettingsForExternalAppliance.ComPortName;

                case "ProjectCommunicationBaudRateSetting":
                    return CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString();

                case "CommunicationParitySetting":
                    return CoreService.SerialPortSettingsForExternalAppliance.Parity.ToString();

                case "CommunicationDataBitsSetting":
                    return CoreService.SerialPortSettingsForExternalAppliance.DataBits.ToString();

                case "CommunicationStopBitSetting":
                    // StopBits is used as a key into the StopBitsName lookup to get a readable
                    // name, not formatted directly.
                    return SerialPortCommunication.StopBitsName[CoreService.SerialPortSettingsForExternalAppliance.StopBits];

                case "CommunicationMethodSetting":
                    if (Project.GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver)
                        return Resources.ThroughMasterReceiver_Text;
                    return Resources.ThroughPcComPort_Text;
                #endregion

                #region Acquire Overview
                case "AcquireOverviewSetting":
                    // Trigger sources other than the three handled fall out through the break
                    // below, and the method then returns null.
                    switch (Project.TriggerSourceType)
                    {
                        case TriggerSourceEnum.Time:
                            // The interval is shown with three decimals and an "s" suffix, for
                            // example 0.5 gives "0.500s" (the decimal separator follows the
                            // current culture).
                            return Resources.Time_Text + " (" + string.Format("{0:N3}s", Project.TriggerIntervalTime) + ")";

                        case TriggerSourceEnum.Wheel:
                            // A wheel trigger with no wheel selected returns a message instead of
                            // the name and distance.
                            if (Project.WheelConfiguration == null)
                                return Resources.Wheel_NoWheelSelected_Text;

                            // The trigger distance is stored in meters and shown in meters or
                            // inches, depending on _unitSystem, with three decimals.
                            return Resources.Wheel_Text + " (" + Project.WheelConfiguration.Name + " - " + string.Format("{0:N3}", RaptorData.Utility.ConvertToMeterOrInchFromMeters(_unitSystem, Project.TriggerDistanceInMetersForWheel)) + Constants.DistanceUnitStringMeterOrInch + ")";

                        case TriggerSourceEnum.Manual:
                            // Falls back to an empty string if the resource lookup yields null.
                            return Resources.ManualTrid_Text ?? "";
                        default:
                            break;
                    }
                    break;

                #endregion

                #region TimeInterval
                case "TimeIntervalSetting":
                    // Developer mode shows the interval in seconds with three decimals. Other
                    // modes show its reciprocal, the rate, without fixed formatting: an interval
                    // of 0.05 shows as "20".
                    if (Project.DeveloperMode)
                        return string.Format("{0:N3}", Project.TriggerIntervalTime);
                    return string.Format("{0}", (1 / Project.TriggerIntervalTime));
                #endregion

                #region Wheel
                case "ProjectWheelSetting":
                    // The format reorders its arguments: the converted calibration, then ticks
                    // text over the distance unit, followed by a literal " normal mode".
                    if (Project.WheelConfiguration != null)
                        return Project.WheelConfiguration.Name + " (" + string.Format("{0:N2} {2}/{1} normal mode", CoreService.ConvertToMeterOrFeetFromMeter(_unitSystem, Project.WheelConfiguration.calibration), Constants.DistanceUnitStringMeterOrFeet, Resources.ticks_Text) + ")";

                    return Resources.NoneTextWithSymbols_Text;

                case "WheelIntervalSetting":
                    // Uses the same meter/inch conversion as the wheel line of the acquisition
                    // overview, without the unit suffix.
                    return string.Format("{0:N3}", RaptorData.Utility.ConvertToMeterOrInchFromMeters(_unitSystem, Project.TriggerDistanceInMetersForWheel));

                case "WheelCalibrationSetting":
                    WheelInfo wheelInfoCalibration = (WheelInfo)objectWithSetting;
                    // A calibration of zero is treated as not calibrated. Any other value is
                    // converted to meters or feet and shown with two decimals as ticks per unit.
                    if (wheelInfoCalibration.calibration != 0)
                        return string.Format("{0:N2} {2}/{1}", CoreService.ConvertToMeterOrFeetFromMeter(_unitSystem, wheelInfoCalibration.calibration), Constants.DistanceUnitStringMeterOrFeet, Resources.ticks_Text);

                    return Resources.NotCalibrated_Text;

                case "WheelOneDirectionalSetting":
                    WheelInfo wheelInfo = (WheelInfo)objectWithSetting;
                    // The flag selects between the one-way and two-way resource texts.
                    if (wheelInfo.OneDirectionalWheel)
                        return Resources.OneDirectional_Text;

                    return Resources.TwowayDirectional_Text;
                #endregion

                #region Surface Feature
                case "SurfaceFeatureType":
                    MapObjectDefinition mapObjectDefinition = (MapObjectDefinition)objectWithSetting;
                    // Returns the enum name of the feature type, not a localized resource string.
                    return mapObjectDefinition.MapObjectType.ToString();

                case "SurfaceFeatureSize":
                    MapObjectDefinition mapObjectDefinitionSize = (MapObjectDefinition)objectWithSetting;
                    // Converts the symbol size to the current unit system and shows two decimals,
                    // followed directly by the unit string with no space.
                    return string.Format("{0:N2}{1}", CoreService.ConvertToMeterOrFeetFromMeter(_unitSystem, mapObjectDefinitionSize.SymbolSize), Constants.DistanceUnitStringMeterOrFeet);

                case "SurfaceFeatureOverview":
                    MapObjectDefinition mapObjectDefinitionOverview = (MapObjectDefinition)objectWithSetting;
                    // Line features show only their width. Other types show size and symbol. Both
                    // branches print the raw stored value followed by a literal "m", with no unit
                    // conversion.
                    if (mapObjectDefinitionOverview.MapObjectType == MapObjectTypeEnum.Line)
                        return string.Format("{0} {1}m", Resources.Width_Text, mapObjectDefinitionOverview.Width);
                    
                    return string.Format("{0} {1}m, {2}: {3}", Resources.Size_Text, mapObjectDefinitionOverview.SymbolSize, Resources.Symbol_Text, mapObjectDefinitionOverview.Symbol);
                #endregion

                #region Array Configuration

                case "ProjectChannel":
                    // Stays as the "none" text when there is no channel configuration or it has no
                    // entries.
                    string channelConfig = Resources.NoneTextWithSymbols_Text;

                    if (Project.ChannelConfiguration != null &&
                        Project.ChannelConfiguration.Count >
                        0)
                    {
                        // Used when CoreService has no defaults for the configuration's receiver
                        // id.
                        string receiverTypeName = Resources.Unspecified_Text.ToLower();
                        DefaultsPerReceiverId defaultsForSelectedDevice = CoreService.GetDefaultsForReceiverType(Project.ChannelConfiguration.ReceiverId);
                        if (defaultsForSelectedDevice != null)
                            receiverTypeName = defaultsForSelectedDevice.ReceiverTypeName;

                        // The resource format string receives four values in this order:
                        // configuration name, receiver count, active channel count and receiver
                        // type name.
                        channelConfig = string.Format(Resources.M_ChannelConfigInfo_String, Project.ChannelConfiguration.Name, Project.ChannelConfiguration.ReceiverCount, Project.ChannelConfiguration.ActiveChannelCount, receiverTypeName);
                    }
                    return channelConfig;

                case "ReceiverType":
                    // The receiver id comes from the view model passed by the caller, not from the
                    // project.
                    uint receiverId = ((ChannelConfigListViewModel)objectWithSetting).ReceiverId;
                    var defaultsReceiver = CoreService.GetDefaultsForReceiverType(receiverId);
                    if (defaultsReceiver != null)
                        return defaultsReceiver.ReceiverTypeName;
                    // UInt32.MaxValue is treated as a mixed receiver set, but only after the
                    // defaults lookup has returned null.
                    if (receiverId == UInt32.MaxValue)
                        return Resources.Mixed_Text;
                    return Resources.Unspecified_Text;

                case "ChannelArrayWidth":
                    ChannelConfigListViewModel channelConfigListViewModel = ((ChannelConfigListViewModel)objectWithSetting);

                    // Two lines, radar width and physical width, each with three decimals and the
                    // unit suffix. Only the radar width passes through Math.Abs, so a negative
                    // stored width shows as positive. This case uses Constants.UnitSystem rather
                    // than _unitSystem.
                    string widthReceivers = string.Format("{0}:{1:N3}{2}\n{3}:{4:N3}{5}",
                        Resources.ArrayRadarWidth_Text,
                        Math.Abs(CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, channelConfigListViewModel.WidthBetweenOuterChannels)),
                        Constants.DistanceUnitStringMeterOrFeet,
                        Resources.PhysicalWidth_Text,
                        CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, channelConfigListViewModel.PhysicalWidth),
                        Constants.DistanceUnitStringMeterOrFeet);

                    return widthReceivers;

                case "ChannelAntennaSeparation":
                    ChannelConfigListViewModel antennaSeparationViewModel = (ChannelConfigListViewModel)objectWithSetting;

                    // Shows the same two widths as ChannelArrayWidth, but without Math.Abs,
                    // without fixed decimals, and with a space after the first colon only.
                    return string.Format("{0}: {1}{2}\n{3}:{4}{5}", Resources.ArrayRadarWidth_Text,
                        CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, antennaSeparationViewModel.WidthBetweenOuterChannels),
                        Constants.DistanceUnitStringMeterOrFeet,
                        Resources.PhysicalWidth_Text,
                        CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, antennaSeparationViewModel.PhysicalWidth),
                        Constants.DistanceUnitStringMeterOrFeet);

                case "ChannelArrayPlacementType":
                    string arrayPlacement = null;
                    // Perpendicular placement is shown with the Parallel_Text resource. Any
                    // placement not listed leaves the result null.
                    switch (((ChannelConfigListViewModel)objectWithSetting).ArrayPlacementType)
                    {
                        case ArrayPlacementTypeEnum.Free:
                            arrayPlacement = Resources.Free_Text;
                            break;
                        case ArrayPlacementTypeEnum.Mixed:
                            arrayPlacement = Resources.Mixed_Text;
                            break;
                        case ArrayPlacementTypeEnum.Inline:
                            arrayPlacement = Resources.Inline_Text;
                            break;
                        case ArrayPlacementTypeEnum.Perpendicular:
                            arrayPlacement = Resources.Parallel_Text;
                            break;
                    }
                    return arrayPlacement;
                #endregion

                #region ReceiverRuns
                case "ReceiverRunsSetting":
                    // Reads the first receiver only, and returns a fixed English string when no
                    // receiver exists.
                    if (Project.ReceiverList.Count > 0)
                        return Project.ReceiverList[0].Runs + " " + Resources.Runs_Text;
                    return "No receiver";
                #endregion

                #region ReceiverChannelSetting
                case "ReceiverChannelSetting":
                    if (Project.ReceiverList.Count > 0)
                    {
                        // Channel setting 0 means left and 1 means right. Any other value is shown
                        // as left and right.
                        switch (Project.ReceiverList[0].InternalChannelSetting)
                        {
                            case 0:
                                return Resources.Left_Text + " " + Resources.Channel_Text;
                            case 1:
                                return Resources.Right_Text + " " + Resources.Channel_Text;
                            default:
                                return Resources.LeftAndRight_Text + " " + Resources.Channel_Text;
                        }
                    }
                    // With no receiver connected, the text defaults to the left channel.
                    return Resources.Left_Text + " " + Resources.Channel_Text;


                #endregion

                #region Autostacks
                case "ReceiverStacksSetting":
                    if (Project.ReceiverList.Count > 0)
                    {
                        // Unlike ReceiverConfigSetting, this case does not lower-case Stacks_Text.
                        return Project.ReceiverList[0].Stacks + " " + Resources.Stacks_Text;
                    }
                    return "No receiver";

                case "ReceiverAutostackSetting":
                    if (Project.ReceiverList.Count > 0)
                    {
                        // These texts are fixed English strings, not resources.
                        if (Project.ReceiverList[0].AutoStacks)
                            return "Autostack ON";

                        return "Manual stacks";
                    }
                    return "No receiver";
                #endregion

                #region Total Station
                case "TotalStationConnectionSettings":
                    // Without serial port settings, the port shows the "none" text and the baud
                    // rate shows "-", giving "PC <port> (<baud> <baud text>)".
                    var comPort = CoreService.SerialPortSettingsForExternalAppliance == null ? Resources.NoneTextWithSymbols_Text : CoreService.SerialPortSettingsForExternalAppliance.ComPortName;
                    return string.Format("PC {0} ({1} {2})", comPort, CoreService.SerialPortSettingsForExternalAppliance == null ? "-" : CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString(), Resources.baud_Text);
                case "TotalStationIncomingUnitSettings":
                    // Shows the enum name of the unit system used for incoming total station data.
                    return string.Format("{0}", Project.UnitSystemForTotalStation);

                case "ProjectTSFormat":
                    switch (Project.TotalStationOutputFormat)
                    {
                        case TotalStationOutputFormatEnum.Trimble:
                            return "Trimble";
                        case TotalStationOutputFormatEnum.LeicaPseudoNmea:
                            return "Leica with pseudo NMEA";
                        default:
                            // Formats other than the two listed throw here, and the exception also
                            // propagates through PositionOverviewSetting and
                            // ProjectOverviewSetting.
                            throw new Exception("Total station format not supported");
                    }
                #endregion

                #region UnsupportedSettings
                case "ProjectMeasureDepthSetting":
                    // The depth scale stored in user settings is cast to DepthScaleEnum and
                    // decides both the computed quantity and its unit label.
                    var depthScaleEnum = (DepthScaleEnum)Settings.Default.ScaleUnitForDepthInRadarGram;
                    // Computes the value for the project's sample count at the configured soil
                    // velocity, as a time in ns or a depth in meters depending on the scale.
                    double finalSignalDepth = RaptorData.Utility.GetDepthFromSamplesForProject(Project, depthScaleEnum, (int)Project.Samples, Settings.Default.SoilVelocity);
                    // Only a Depth result is converted to the current unit system. A Time result
                    // stays in ns.
                    if (depthScaleEnum == DepthScaleEnum.Depth)
                        finalSignalDepth = CoreService.ConvertToMeterOrFeetFromMeter(_unitSystem, finalSignalDepth);

                    // The label is "ns" only for the Time scale. Every other scale value gets the
                    // distance unit string.
                    var depthText = string.Format("{0:N3} {1}", finalSignalDepth, depthScaleEnum == DepthScaleEnum.Time ? "ns" : Constants.DistanceUnitStringMeterOrFeet);
                    if (depthScaleEnum == DepthScaleEnum.Depth)
                    {
                        // For depth, the one-way time is computed again in ns and doubled for the
                        // two-way note. For example, 12.5 ns one-way appends "(Two-way
                        // travel:25.00ns)".
                        double finalSignalDepthInNs = RaptorData.Utility.GetDepthFromSamplesForProject(Project, DepthScaleEnum.Time, (int)Project.Samples, Settings.Default.SoilVelocity);
                        depthText += string.Format(" (Two-way travel:{0:N2}ns)", finalSignalDepthInNs * 2);
                    }
                    return depthText;

                case "BitMode":
                    // Shows the bit mode value followed by the localized bits-per-sample text.
                    return string.Format("{0} {1}", Project.BitMode, Resources.bitsPerSample_Text);

                case "SampleSetting":
                    return string.Format("{0}", Project.Samples);
                #endregion
            }

            // Reached by unknown identifiers and by the acquisition overview when the trigger
            // source is unlisted. Callers receive null, not an empty string.
            return null;
        }
        #endregion
    }
}
