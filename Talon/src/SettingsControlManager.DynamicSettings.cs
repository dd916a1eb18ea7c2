/*
 * Rebuilds parts of the settings pages whenever a selection changes: the positioning system, a
 * surface feature's type, the communication options and the acquisition trigger type. Each method
 * gets a page's list control from the shared _settingsCreated collection, keyed by settings type.
 * It removes groups and settings by string identifier and then re-creates them from current
 * project values, so those identifier strings are what ties removal to re-creation. An optional
 * SuspendPainting/ResumePainting bracket wraps each rebuild. The static _serialDataViewer is
 * created lazily and shared by the positioning and communication pages. Smaller helpers build the
 * time-interval hint, refresh channel settings, start listening for positioning data, store a
 * wheel choice and refresh mixed-mode texts on the UI thread.
 */
using System;
using System.Collections.Generic;
using DevExpress.Images;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.ViewModels;
using Talon.Controls;
using Settings = Talon.Properties.Settings;

namespace Talon
{
    public static partial class SettingsControlManager
    {
        #region Dynamic Settings Method

        /// <summary>
        /// Based on the positioning type selected bring up then different positioning-settings
        /// </summary>
        /// <param name="positioningSystem"></param>
        private static void ShowSettingsForPositioningSystem(PositioningSystemEnum positioningSystem, bool suspendPainting)
        {
            // The page is fetched with the indexer rather than with TryGetValue as in
            // UpdateOneReceiverModeSettings, so the positioning page has to be created before this
            // method is called.
            SettingContainerListControl listControl = _settingsCreated[SettingsTypeEnum.PositioningSettings];
            // The same condition is checked again at the end to call ResumePainting, InvalidateAll
            // and Parent.Refresh, so any early return added between the two would leave the list
            // suspended.
            if (suspendPainting)
            {
                SuspendPainting(listControl);
            }
            // Now remove the unused setting
            switch (positioningSystem)
            {
                case PositioningSystemEnum.None:
                    listControl.RemoveSetting("GpsConnectionTypeChannel");
                    listControl.RemoveSetting("TotalStationConnectionSettings");
                    listControl.RemoveGroup("ProjectPositioningTotalStationIncomingFormatGroup");
                    break;

                case PositioningSystemEnum.TotalStation:
                    listControl.RemoveSetting("GpsConnectionTypeChannel");
                    listControl.RemoveSetting("TotalStationConnectionSettings");
                    listControl.RemoveSetting("ProjectTSFormat");
                    break;

                case PositioningSystemEnum.GPS:
                    listControl.RemoveSetting("GpsConnectionTypeChannel");
                    listControl.RemoveSetting("TotalStationConnectionSettings");
                    listControl.RemoveGroup("ProjectPositioningTotalStationIncomingFormatGroup");
                    break;
            }

            // Removed on every call and re-added only when a positioning system is selected, so
            // None ends with no pole height and repeated calls never stack duplicates.
            listControl.RemoveSetting("PositionPoleHeight");
            // Neither PositionSettingsGroup nor its PositioningSystemSetting is null-checked, so
            // both must already exist on the page.
            var group = listControl.FindSettingGroup("PositionSettingsGroup");
            var positionSystemSetting = group.FindSetting("PositioningSystemSetting");
            // The icon is chosen from Project.PositioningSystem, not from the positioningSystem
            // argument, so it reflects whatever the project holds at call time. A value outside
            // these three cases leaves the icon unchanged.
            switch (Project.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    positionSystemSetting.Icon = ImageResourceCache.Default.GetImage(Constants.IconPositioningGps);
                    break;

                case PositioningSystemEnum.TotalStation:
                    positionSystemSetting.Icon = ImageResourceCache.Default.GetImage(Constants.IconPositioningTotalStation);
                    break;

                case PositioningSystemEnum.None:
                    positionSystemSetting.Icon = ImageResourceCache.Default.GetImage(Constants.IconPositioningNone);
                    break;
            }
            string value;

            // Adds the controls for the chosen system, each showing the text GetSettingValueAsText
            // returns for its setting identifier. None adds nothing in this switch.
            switch (positioningSystem)
            {
                case PositioningSystemEnum.TotalStation:
                    value = GetSettingValueAsText("TotalStationConnectionSettings");
                    var totalStationConnectionSetting = new BaseSettingControl("TotalStationConnectionSettings",
                                                                        Resources.ConnectionSettings_Text,
                                                                        value,
                                                                        CommunicationSettingsClicked) {Name = "ConnectionSettings" };
                    group.AddSetting(totalStationConnectionSetting);

                    // The format group is created only when it is missing, for example when
                    // switching from None or GPS. It is registered under the same identifier that
                    // the None and GPS removals use, so the next switch away removes it again.
                    BaseSettingsContainerControl tsFormatGroup = listControl.FindSettingGroup("ProjectPositioningTotalStationIncomingFormatGroup");
                    if (tsFormatGroup == null)
                    {
                        tsFormatGroup = new BaseSettingsContainerControl(Project)
                        {
                            Title = Resources.TotalStationIncomingFormat_Text
                        };
                        listControl.AddSettings(tsFormatGroup, "ProjectPositioningTotalStationIncomingFormatGroup");
                    }

                    value = GetSettingValueAsText("ProjectTSFormat");
                    var projectPositioningTotalStationIncomingFormatSetting = new BaseSettingControl("ProjectTSFormat",
                        "Incoming format",
                        value,
                        SettingClicked) {Name = "TSFormatSettings" };
                    // The format setting goes into the format group rather than into
                    // PositionSettingsGroup, which is why TotalStation's own removal above targets
                    // the setting and not the group.
                    tsFormatGroup.AddSetting(projectPositioningTotalStationIncomingFormatSetting);
                    break;

                case PositioningSystemEnum.GPS:
                    value = GetSettingValueAsText("GpsConnectionTypeChannel");
                    var connectionTypeSetting = new BaseSettingControl("GpsConnectionTypeChannel",
                                                                        Resources.ConnectionType_Text,
                                                                        value,
                                                                        CommunicationSettingsClicked) {Name = "ConnectionType" };
                    group.AddSetting(connectionTypeSetting);
                    break;
            }

            // Looked up once before any change, so the branches below can decide whether to
            // create, reorder or remove the viewer group.
            var tmpResultControl = listControl.FindSettingGroup("SerialDataViewerGroup");
            if (positioningSystem != PositioningSystemEnum.None)
            {
                // The pole height editor is an up-down control loaded from the project and then
                // hosted in a BaseSettingControl through LoadData. Every custom editor in this
                // file is hosted the same way.
                var positionPoleHeightSetting = new SettingWithUpDownControl("PositionPoleHeight", Project,
                    SettingWithUpDownControl.SettingTypeEnum.PositionPoleHeight);
                positionPoleHeightSetting.LoadData(Project);

                var positionPoleHeightControl =
                    new BaseSettingControl("PositionPoleHeight") {Name = "PositionPoleHeight"};
                positionPoleHeightControl.LoadData(positionPoleHeightSetting);
                group.AddSetting(positionPoleHeightControl);

                // The viewer group is built only the first time a system other than None is
                // selected after the group was absent. Later calls keep the existing group and its
                // viewer.
                if (tmpResultControl == null)
                {
                    tmpResultControl = new BaseSettingsContainerControl(Project)
                    {
                        Title = Resources.IncomingDataViewer_Text
                    };
                    listControl.AddSettings(tmpResultControl, "SerialDataViewerGroup");

                    // _serialDataViewer is created at most once and shared with the communication
                    // page. Here it is reloaded from Project each time the group is rebuilt,
                    // whereas ShowSettingsForCommunicationSettings loads it only right after
                    // constructing it.
                    if (_serialDataViewer == null)
                    {
                        _serialDataViewer = new SettingWithSerialDataResultControl(ReceiverManager);
                    }

                    _serialDataViewer.LoadData(Project);
                    var dataViewer = new BaseSettingControl("CommunicationSerialPortDataViewer")
                        {Name = "SerialDataViewer"};
                    dataViewer.LoadData(_serialDataViewer);
                    tmpResultControl.AddSetting(dataViewer);
                }
                else
                {
                    // An existing viewer group is moved to the end, so it stays below a
                    // total-station format group that may just have been added.
                    listControl.MoveGroupLast("SerialDataViewerGroup");
                }
            }
            else if (tmpResultControl != null)
            {
                // With no positioning system the incoming-data viewer group is taken off the page.
                // The shared _serialDataViewer object itself is kept for later reuse.
                listControl.RemoveGroup("SerialDataViewerGroup");
            }

            if (suspendPainting)
            {
                ResumePainting(listControl);
                listControl.InvalidateAll();
                listControl.Parent.Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the surface-feature page for the feature's MapObjectType. Both the symbol group
        /// and the size group are always removed first. Then Point gets a symbol group and a size
        /// group, Line gets only a width group, and any other type ends with neither.
        /// surfaceFeature is dereferenced at once.
        /// </summary>
        private static void ShowSettingsForSurfaceFeature(MapObjectDefinition surfaceFeature,
            bool suspendPainting)
        {
            SettingContainerListControl listControl = _settingsCreated[SettingsTypeEnum.SurfaceFeature];
            if (suspendPainting)
            {
                SuspendPainting(listControl);
            }

            // Symbol group
            listControl.RemoveGroup("SurfaceFeatureSymbolGroup");
            // Size group
            listControl.RemoveGroup("SurfaceFeatureSizeGroup");

            // One variable is reused for each group built, because each group is handed to
            // listControl right after it is filled.
            BaseSettingsContainerControl resultGroup = null;

            switch (surfaceFeature.MapObjectType)
            {
                case MapObjectTypeEnum.Point:
                    // The label is the Symbol value's ToString. surfaceFeature is passed along
                    // with SurfaceFeatureSettingClicked, so a click acts on this feature.
                    var symbolSetting = new BaseSettingControl("SurfaceFeatureSymbol", surfaceFeature.Symbol.ToString(),
                        null,
                        SurfaceFeatureSettingClicked, surfaceFeature) {Name = "Symbol" };
                    resultGroup = new BaseSettingsContainerControl
                    {
                        Title = Resources.Symbol_Text
                    };
                    resultGroup.AddSetting(symbolSetting);
                    listControl.AddSettings(resultGroup, "SurfaceFeatureSymbolGroup");

                    // This editor gets a null project and takes its value from the feature through
                    // LoadData instead.
                    var mapFeatureSetting = new SettingWithUpDownControl("SurfaceFeatureSize", null,
                        SettingWithUpDownControl.SettingTypeEnum.SurfaceFeatureSize);
                    mapFeatureSetting.LoadData(surfaceFeature);

                    BaseSettingControl sizeSetting = new BaseSettingControl("SurfaceFeatureSize");
                    sizeSetting.LoadData(mapFeatureSetting);

                    resultGroup = new BaseSettingsContainerControl
                    {
                        Title = Resources.Size_Text
                    };
                    resultGroup.AddSetting(sizeSetting);
                    listControl.AddSettings(resultGroup, "SurfaceFeatureSizeGroup");
                    break;

                case MapObjectTypeEnum.Line:
                    // A line's width uses SettingTypeEnum.SurfaceFeatureWidth, but it is stored
                    // under the SurfaceFeatureSize identifiers and the SurfaceFeatureSizeGroup
                    // group. The removal at the top therefore clears it in the same way as a
                    // point's size.
                    GetSettingValueAsText("SurfaceFeatureSize", surfaceFeature);
                    mapFeatureSetting = new SettingWithUpDownControl("SurfaceFeatureSize", null,
                        SettingWithUpDownControl.SettingTypeEnum.SurfaceFeatureWidth);
                    mapFeatureSetting.LoadData(surfaceFeature);
                    sizeSetting = new BaseSettingControl("SurfaceFeatureSize", surfaceFeature);
                    sizeSetting.LoadData(mapFeatureSetting);
                    resultGroup = new BaseSettingsContainerControl
                    {
                        Title = Resources.Width_Text
                    };
                    resultGroup.AddSetting(sizeSetting);
                    listControl.AddSettings(resultGroup, "SurfaceFeatureSizeGroup");
                    break;
            }

            if (suspendPainting)
            {
                ResumePainting(listControl);
                listControl.InvalidateAll();
                listControl.Parent.Refresh();
            }
        }

        /// <summary>
        /// Aligns the communication page with the project's positioning system and GPS connection
        /// method. advancedSettings decides whether stop bits, parity and data bits are shown.
        /// Every addition is guarded by FindSetting, so repeating a call with the same inputs adds
        /// nothing twice.
        /// </summary>
        private static void ShowSettingsForCommunicationSettings(bool advancedSettings, bool suspendPainting)
        {
            SettingContainerListControl listControl = _settingsCreated[SettingsTypeEnum.CommunicationConfiguration];
            if (suspendPainting)
            {
                SuspendPainting(listControl);
            }
            // This group is used without a null check throughout the method, so the page must
            // already contain it.
            BaseSettingsContainerControl resultGroup = listControl.FindSettingGroup("CommunicationSettingGroup");

            // For GPS only, a pre-pass strips the four serial-port controls. With a PC serial port
            // it fires only when the stop-bit setting exists, which follows an earlier call with
            // advancedSettings true. The switch below then re-adds the port and, if still wanted,
            // the advanced three. Example: advanced was on and advancedSettings is now false, so
            // all four go here and only the com port comes back. With any other GPS connection
            // method it fires whenever the com port exists, and nothing re-adds them.
            if (Project.PositioningSystem == PositioningSystemEnum.GPS)
            {
                if (Project.GpsConnectionMethod == GpsConnectionMethodEnum.PcSerialPort)
                {
                    //
                    // First remove any existing communication settings
                    //
                    if (resultGroup.FindSetting("CommunicationStopBitSetting") != null)
                    {
                        resultGroup.RemoveSetting("CommunicationComPortSetting");
                        resultGroup.RemoveSetting("CommunicationStopBitSetting");
                        resultGroup.RemoveSetting("CommunicationParitySetting");
                        resultGroup.RemoveSetting("CommunicationDataBitsSetting");
                    }
                }
                else
                {
                    // Remove settings
                    if(resultGroup.FindSetting("CommunicationComPortSetting") != null)
                    {
                        resultGroup.RemoveSetting("CommunicationComPortSetting");
                        resultGroup.RemoveSetting("CommunicationStopBitSetting");
                        resultGroup.RemoveSetting("CommunicationParitySetting");
                        resultGroup.RemoveSetting("CommunicationDataBitsSetting");
                    }
                }
            }

            switch (Project.PositioningSystem)
            {
                // None leaves the group exactly as it is. Controls added earlier for another
                // system are neither added to nor removed here.
                case PositioningSystemEnum.None:
                    break;
                case PositioningSystemEnum.TotalStation:
                    //
                    // Add default communication settings for the positioning system
                    //
                    if (resultGroup.FindSetting("CommunicationComPortSetting") == null)
                    {
                        BaseSettingControl comPortSetting = new BaseSettingControl("CommunicationComPortSetting",
                            Resources.ComPort_Text,
                            CoreService.SerialPortSettingsForExternalAppliance.ComPortName,
                            CommunicationSettingsClicked) {Name = "ComPort"};

                        resultGroup.AddSetting(comPortSetting, "ProjectCommunicationBaudRateSetting");
                    }
                    
                    //
                    // Add show advanced communication settings switch
                    //
                    if (resultGroup.FindSetting("ShowAdvancedCommunicationSetting") == null)
                    {
                        // The switch is created only while absent, so its starting state is
                        // advancedSettings as of that first call. Toggles are reported through
                        // ShowAdvancedCommunicationSettingsChanged.
                        var showAdvancedCommunicationSettingsSetting =
                            new SettingWithOnOffControl(Project,
                                SettingWithOnOffControl.SettingTypeEnum.AdvancedSerialCommunicationSettings,
                                advancedSettings);
                        showAdvancedCommunicationSettingsSetting.LoadData(Project);
                        showAdvancedCommunicationSettingsSetting.ValueChanged =
                            ShowAdvancedCommunicationSettingsChanged;

                        var showAdvancedCommunicationSettingsControl
                            = new BaseSettingControl("ShowAdvancedCommunicationSetting")
                                { Name = "AdvancedCommunicationSwitch" };
                        showAdvancedCommunicationSettingsControl.LoadData(showAdvancedCommunicationSettingsSetting);
                        resultGroup.AddSetting(showAdvancedCommunicationSettingsControl);
                    }

                    // The three advanced rows are added one by one only if missing and are all
                    // removed when advancedSettings is false. Their text comes from
                    // CoreService.SerialPortSettingsForExternalAppliance, except stop bits, which
                    // use GetSettingValueAsText.
                    if (advancedSettings)
                    {
                        //
                        // Add stop bit setting
                        //
                        if (resultGroup.FindSetting("CommunicationStopBitSetting") == null)
                        {
                            var stopBitSetting = new BaseSettingControl("CommunicationStopBitSetting",
                                Resources.StopBits_Text,
                                GetSettingValueAsText("CommunicationStopBitSetting"),
                                CommunicationSettingsClicked) {Name = "StopBits" };
                            resultGroup.AddSetting(stopBitSetting);
                        }

                        //
                        // Add parity setting
                        //
                        if (resultGroup.FindSetting("CommunicationParitySetting") == null)
                        {
                            var paritySetting = new BaseSettingControl("CommunicationParitySetting",
                                Resources.Parity_Text,
                                CoreService.SerialPortSettingsForExternalAppliance.Parity.ToString(),
                                CommunicationSettingsClicked) {Name = "Parity" };
                            resultGroup.AddSetting(paritySetting);
                        }

                        //
                        // Add data bits setting
                        //
                        if (resultGroup.FindSetting("CommunicationDataBitsSetting") == null)
                        {
                            var dataBitsSetting = new BaseSettingControl("CommunicationDataBitsSetting",
                                Resources.DataBits_Text,
                                CoreService.SerialPortSettingsForExternalAppliance.DataBits.ToString(),
                                CommunicationSettingsClicked) {Name = "DataBits" };
                            resultGroup.AddSetting(dataBitsSetting);
                        }
                    }
                    else
                    {
                        // Remove settings
                        resultGroup.RemoveSetting("CommunicationStopBitSetting");
                        resultGroup.RemoveSetting("CommunicationParitySetting");
                        resultGroup.RemoveSetting("CommunicationDataBitsSetting");
                    }

                    break;
                case PositioningSystemEnum.GPS:
                    //
                    // First add/remove gps external communication settings
                    //
                    if (Project.GpsConnectionMethod == GpsConnectionMethodEnum.PcSerialPort)
                    {
                        //
                        // Add default communication settings for the positioning system
                        //
                        if (resultGroup.FindSetting("CommunicationComPortSetting") == null)
                        {
                            BaseSettingControl comPortSetting = new BaseSettingControl("CommunicationComPortSetting",
                                Resources.ComPort_Text,
                                CoreService.SerialPortSettingsForExternalAppliance.ComPortName,
                                CommunicationSettingsClicked) {Name = "ComPort"};
                            resultGroup.AddSetting(comPortSetting, "ProjectCommunicationBaudRateSetting");
                        }

                        //
                        // Add show advanced communication settings switch
                        //
                        if (resultGroup.FindSetting("ShowAdvancedCommunicationSetting") == null)
                        {
                            var showAdvancedCommunicationSettingsSetting =
                                new SettingWithOnOffControl(Project,
                                    SettingWithOnOffControl.SettingTypeEnum.AdvancedSerialCommunicationSettings,
                                    advancedSettings);
                            showAdvancedCommunicationSettingsSetting.LoadData(Project);
                            showAdvancedCommunicationSettingsSetting.ValueChanged =
                                ShowAdvancedCommunicationSettingsChanged;

                            var showAdvancedCommunicationSettingsControl
                                = new BaseSettingControl("ShowAdvancedCommunicationSetting")
                                    {Name = "AdvancedCommunicationSwitch"};
                            showAdvancedCommunicationSettingsControl.LoadData(showAdvancedCommunicationSettingsSetting);
                            resultGroup.AddSetting(showAdvancedCommunicationSettingsControl);
                        }

                        if (advancedSettings)
                        {
                            //
                            // Add stop bit setting
                            //
                            if (resultGroup.FindSetting("CommunicationStopBitSetting") == null)
                            {
                                var stopBitSetting = new BaseSettingControl("CommunicationStopBitSetting",
                                    Resources.StopBits_Text,
                                    GetSettingValueAsText("CommunicationStopBitSetting"),
                                    CommunicationSettingsClicked) {Name = "StopBits"};
                                resultGroup.AddSetting(stopBitSetting);
                            }

                            //
                            // Add parity setting
                            //
                            if (resultGroup.FindSetting("CommunicationParitySetting") == null)
                            {
                                var paritySetting = new BaseSettingControl("CommunicationParitySetting",
                                    Resources.Parity_Text,
                                    CoreService.SerialPortSettingsForExternalAppliance.Parity.ToString(),
                                    CommunicationSettingsClicked) {Name = "Parity"};
                                resultGroup.AddSetting(paritySetting);
                            }

                            //
                            // Add data bits setting
                            //
                            if (resultGroup.FindSetting("CommunicationDataBitsSetting") == null)
                            {
                                var dataBitsSetting = new BaseSettingControl("CommunicationDataBitsSetting",
                                    Resources.DataBits_Text,
                                    CoreService.SerialPortSettingsForExternalAppliance.DataBits.ToString(),
                                    CommunicationSettingsClicked) {Name = "DataBits"};
                                resultGroup.AddSetting(dataBitsSetting);
                            }
                        }
                        else
                        {
                            // Remove settings
                            resultGroup.RemoveSetting("CommunicationStopBitSetting");
                            resultGroup.RemoveSetting("CommunicationParitySetting");
                            resultGroup.RemoveSetting("CommunicationDataBitsSetting");
                        }
                    }
                    else
                    {
                        // For a non-serial GPS connection the pre-pass has already cleared the
                        // port rows. Removing the switch here leaves no serial controls for GPS.
                        if (resultGroup.FindSetting("ShowAdvancedCommunicationSetting") != null)
                        {
                            resultGroup.RemoveSetting("ShowAdvancedCommunicationSetting");
                        }
                    }

                    break;
            }

            // Unlike the positioning page, this page creates the viewer group on first use and
            // keeps it, whatever the positioning system. Its host control is named
            // SerialDataViewerParent here.
            var incomingDataResultControl = listControl.FindSettingGroup("SerialDataViewerGroup");
            if (incomingDataResultControl == null)
            {
                incomingDataResultControl = new BaseSettingsContainerControl(Project)
                {
                    Title = Resources.IncomingDataViewer_Text
                };
                listControl.AddSettings(incomingDataResultControl, "SerialDataViewerGroup");

                // LoadData runs only when the shared viewer is first constructed here. A viewer
                // already built by the positioning page is reused as it was last loaded.
                if (_serialDataViewer == null)
                {
                    _serialDataViewer = new SettingWithSerialDataResultControl(ReceiverManager);
                    _serialDataViewer.LoadData(Project);
                }

                var dataViewer = new BaseSettingControl("CommunicationSerialPortDataViewer")
                    { Name = "SerialDataViewerParent" };
                dataViewer.LoadData(_serialDataViewer);
                incomingDataResultControl.AddSetting(dataViewer);
            }

            // Ends the painting bracket opened at the top, in the same way as the other two Show
            // methods.
            if (suspendPainting)
            {
                ResumePainting(listControl);
                listControl.InvalidateAll();
                listControl.Parent.Refresh();
            }
        }

        #endregion Dynamic Settings Methods

        /// <summary>
        /// Removes the acquisition group for oldTriggerType and builds a new group for
        /// project.TriggerSourceType. The new group is returned, not added to listControl. For a
        /// trigger type other than Time or Wheel, the result is whatever the wheel-group lookup
        /// below finds, which may be null.
        /// </summary>
        private static BaseSettingsContainerControl CreateSettingsForTriggerType(IProject project, TriggerSourceEnum oldTriggerType, bool settingForNewProject)
        {
            SettingContainerListControl listControl = _settingsCreated[SettingsTypeEnum.AcquireSettings];

            switch (oldTriggerType)
            {
                // Before the Time group is dropped, its interval editor is unsubscribed from
                // NumericValue_ValueChanged. A fresh editor with its own subscription is created
                // below, and the discarded one should stop reporting changes.
                case TriggerSourceEnum.Time:
                    var timeGroup = listControl.FindSettingGroup("ProjectAcquireSettingsForTimeGroup");
                    if (timeGroup != null)
                    {
                        var setting = timeGroup.FindSetting("TimeIntervalSetting");
                        if (setting != null)
                        {
                            ((SettingWithUpDownControl)setting.SettingControl).ValueChanged -= NumericValue_ValueChanged;
                        }
                    }
                    listControl.RemoveGroup("ProjectAcquireSettingsForTimeGroup");             
                    break;

                case TriggerSourceEnum.Wheel:
                    listControl.RemoveGroup("ProjectAcquireSettingsForWheelGroup");                    
                    break;
            }

            // Now remove the unused setting
            BaseSettingsContainerControl resultGroup =
                listControl.FindSettingGroup("ProjectAcquireSettingsForWheelGroup");
            switch (project.TriggerSourceType)
            {
                case TriggerSourceEnum.Time:

                    // Identifier is set on the group itself because the caller receives it
                    // unregistered. The controls bind to the static Project, while the branch
                    // decisions read the project argument.
                    resultGroup = new BaseSettingsContainerControl(Project)
                    {
                        Title = Resources.Time_Text,
                        Identifier = "ProjectAcquireSettingsForTimeGroup"
                    };

                    BaseSettingControl timeInfoSetting = null;
                    BaseSettingControl timeInterval = null;

                    // The interval stays editable for a new project, in Mixed receiver mode, or
                    // while no swath exists. Otherwise it becomes locked text. Example: an
                    // existing non-mixed project with a swath gets the read-only row.
                    if (settingForNewProject || ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.Mixed || !(project.DoesAnySwathExist))
                    {
                        timeInterval = new BaseSettingControl("TimeIntervalSetting")
                        {
                            Name = "TimeInterval"
                        };
                        var timeIntervalNumber = new SettingWithUpDownControl("TimeIntervalSetting", Project,
                            SettingWithUpDownControl.SettingTypeEnum.TimeInterval);
                        timeIntervalNumber.ValueChanged += NumericValue_ValueChanged;
                        timeInterval.LoadData(timeIntervalNumber);
                    }
                    else
                    {
                        // Both read-only variants are named TracesPerSecond. Developer mode
                        // changes only the label, to the trace interval in seconds.
                        if (!project.DeveloperMode)
                        {
                            timeInterval = new BaseSettingControl("TimeIntervalSetting", Resources.TracesPerSecond_Text,
                                GetSettingValueAsText("TimeIntervalSetting", null), null, null, true)
                            {
                                Name = "TracesPerSecond"
                            };
                        }
                        else
                        {
                            timeInterval = new BaseSettingControl("TimeIntervalSetting", Resources.TraceInterval_Text + " (s)",
                                        GetSettingValueAsText("TimeIntervalSetting", null), null, null, true) { Name = "TracesPerSecond" };
                        }
                    }

                    resultGroup.AddSetting(timeInterval);
                    // The guideline row is appended only when GetTimeHint returns non-empty text.
                    var tmpHintText = GetTimeHint(project);
                    if (!string.IsNullOrEmpty(tmpHintText))
                    {
                        timeInfoSetting = new BaseSettingControl("TimeInfo", Resources.TimeIntervalGuidelines_Text, tmpHintText, null, null, false)
                            {Name = "TimeInfo"};

                        resultGroup.AddSetting(timeInfoSetting);
                    }

                    break;

                case TriggerSourceEnum.Wheel:
                {
                    // Rows are collected here in the order they are given to the group constructor
                    // below.
                    List<BaseSettingControl> wheelSettings = new List<BaseSettingControl>();

                    var wheelSetting = new BaseSettingControl("ProjectWheelSetting", Resources.Wheel_Text,
                        GetSettingValueAsText("ProjectWheelSetting", Project.WheelConfiguration),
                        SettingClicked) { Name = "Wheel" };
                    wheelSettings.Add(wheelSetting);

                    // Any direction value outside the three named cases is shown as None.
                    var measurementDirection = Project.WheelMeasurementDirection switch
                    {
                        DirectionEnum.Forward => "Forward",
                        DirectionEnum.Backward => "Backward",
                        DirectionEnum.Automatic => "Automatic",
                        _ => "None"
                    };

                    var measurementDirSetting = new BaseSettingControl("MeasurementDirectionSetting", Resources.MeasureDirection_Text,
                        measurementDirection, SettingClicked) { Name = "MeasureDirection" };
                    wheelSettings.Add(measurementDirSetting);

                    BaseSettingControl trigSetting;
                    // As with the time interval, the wheel interval is editable only for a new
                    // project or before any swath exists. After that it becomes read-only text in
                    // metres or inches.
                    if (settingForNewProject || !project.DoesAnySwathExist)
                    {
                        var trigIntervalNumber = new SettingWithUpDownControl("WheelIntervalSetting", Project,
                            SettingWithUpDownControl.SettingTypeEnum.TrigInterval);
                        // In this branch the locked expression is always false, since reaching it
                        // means settingForNewProject is true or no swath exists. The else branch
                        // runs only when the project is not new and a swath exists, so its
                        // identical locked expression is always true.
                        trigSetting = new BaseSettingControl("WheelIntervalSetting",
                            locked: !settingForNewProject && project.DoesAnySwathExist) { Name = "WheelDistanceInterval" };
                        trigSetting.LoadData(trigIntervalNumber);
                    }
                    else
                    {
                        // The read-only label appends the distance unit from
                        // Constants.DistanceUnitStringMeterOrInch in parentheses, and the value
                        // comes from GetSettingValueAsText with no context object.
                        trigSetting = new BaseSettingControl("WheelIntervalSetting", Resources.TrigInterval_Text + " (" + Constants.DistanceUnitStringMeterOrInch + ")",
                            GetSettingValueAsText("WheelIntervalSetting", null), null, null, !settingForNewProject && project.DoesAnySwathExist) { Name = "TrigInterval" };
                    }

                    wheelSettings.Add(trigSetting);

                    // The resolution row appears only when receiver 0's master exists and its
                    // firmware supports WheelTriggerHighResolutionMode.
                    var master = Project.GetMasterReceiver(0);
                    if (master != null &&
                        master.HasSupportedFirmwareForFunctionality(ReceiverFunctionality.WheelTriggerHighResolutionMode))
                    {
                        var wheelTriggerResolution = new BaseSettingControl("WheelTriggerResolutionSetting",
                            "Wheel trigger resolution",
                            Project.WheelTriggerResolutionMode.ToString(), SettingClicked) { Name = "WheelTriggerResolution" };
                        wheelSettings.Add(wheelTriggerResolution);
                    }

                    // The width is copied from listControl at build time, because the group is not
                    // yet inside the list when it is created.
                    resultGroup = new BaseSettingsContainerControl(Project, wheelSettings)
                    {
                        Title = Resources.Wheel_Text,
                        Width = listControl.WidthForContainerControl,
                        Identifier = "ProjectAcquireSettingsForWheelGroup"
                    };

                    break;
                }
            }

            return resultGroup;
        }
        /// <summary>
        /// Based on number channels and the distance the antenna is to the BOD sensor calculate a time interval estimate
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        private static string GetTimeHint(IProject project)
        {
            // Falls back to the channel configuration's receiver when no current receiver is set.
            // A receiver id of 0 or less after that yields the no-receiver message.
            var receiverId = project.CurrentReceiverId;
            if (receiverId == 0 && project.ChannelConfiguration != null)
            {
                receiverId = project.ChannelConfiguration.ReceiverId;
            }

            if (receiverId > 0)
            {
                // A trace distance of 0 or less yields the no-trace-distance message instead of a
                // speed.
                var traceDistance = Helper.LoadDefaultPointDistanceForReceiverId(receiverId);
                if (traceDistance > 0)
                {
                    // Speed is trace distance times traces per second, converted from m/s to km/h
                    // with 3.6 and then to the project's unit system. Example: 0.05 m at an
                    // interval of 0.01 s is 100 traces/s, 5 m/s, 18 km/h. A zero interval divides
                    // to infinity rather than throwing.
                    var tracesPerSecond = 1d / project.TriggerIntervalTime;
                    var speed = RaptorData.Utility.ConvertToSpeedFromKph(Constants.UnitSystem, traceDistance * tracesPerSecond * 3.6d);
                    var text = $"{speed:N1}{Constants.SpeedUnitStringKphOrMph} = trace distance of {CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, traceDistance):N3}{Constants.DistanceUnitStringMeterOrFeet}";
                    // Only an interval with more than three decimals triggers the note. Example:
                    // 0.0333333 rounds to 0.033, and 1/0.033 ≈ 30.30 rounds to 30. Since
                    // 1/0.0333333 ≈ 30.00003 is not 30, the text adds that 30 traces/second will
                    // be used.
                    if (project.TriggerIntervalTime != Math.Round(project.TriggerIntervalTime, 3))
                    {
                        var calculatedTracesPerSecond = (int)Math.Round(1d / Math.Round(project.TriggerIntervalTime, 3), 0);
                        if (calculatedTracesPerSecond != tracesPerSecond)
                        {
                            text += $"; Traces/second that will be used = {calculatedTracesPerSecond}";
                        }
                    }

                    return text;
                }

                return Resources.M_NoTraceDistanceFound_Text;
            }

            return Resources.M_NoReceiverOrChannelConfigSelected_NoTimeHint_Text;
        }

        /// <summary>
        /// Refresh the channel-settings
        /// </summary>
        /// <param name="channelConfig"></param>
        private static void RefreshChannelSettings(ChannelConfigListViewModel channelConfig)
        {
            // ChannelArrayWidth, ChannelAntennaSeparation and ChannelArrayPlacementType are
            // dereferenced directly, so they must exist on the channel page. The other rows use ?.
            // and may be absent. Width and placement get new text from channelConfig, while the
            // rest only reload their own data.
            _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelArrayWidth").CurrentValue =
                GetSettingValueAsText("ChannelArrayWidth", channelConfig);
            _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelAntennaSeparation").RefreshData();
            _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelArraySeparation")?.RefreshData();
            _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelCustomPosition")?.RefreshData();
            var channelArrayPlacementType = _settingsCreated[SettingsTypeEnum.ChannelConfiguration]
                .FindSetting("ChannelArrayPlacementType");
            channelArrayPlacementType.CurrentValue =
                GetSettingValueAsText("ChannelArrayPlacementType", channelConfig);
            channelArrayPlacementType?.RefreshData();
            _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelPositionCentre")?.RefreshData();
        }

        /// <summary>
        /// Try and start communication when the project is created/loaded to display how data incoming
        /// </summary>
        private static void StartCommunicationForCurrentSettings()
        {
            // Starts listening with the current project and receiver manager. A failure is
            // recorded under the ComPort error category and ends the method.
            var result = _positioningSystemService.StartListenOnIncomingPositioningMessages(Project, ReceiverManager, null, false);
            if (result.IsError)
            {
                SetErrorInfo(ErrorCategoryEnum.ComPort, result.Error);
                return;
            }

            // After a successful start, SetErrorInfo is called again with the success result's
            // Error, but only when a ComPort entry is already recorded in _errorsToDisplay.
            if(_errorsToDisplay != null && _errorsToDisplay.ContainsKey(ErrorCategoryEnum.ComPort))
            {
                SetErrorInfo(ErrorCategoryEnum.ComPort, result.Error);
            }
        }

        /// <summary>
        /// Save the wheel that is selected
        /// </summary>
        /// <param name="e"></param>
        private static void WheelSelected(WheelInfo e)
        {
            // A null selection changes nothing. Otherwise the project takes the wheel even when
            // the acquisition page has no wheel row.
            if (e != null)
            {
                Project.WheelConfiguration = e;
                var setting = _settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("ProjectWheelSetting");
                if (setting != null)
                {
                    setting.CurrentValue = GetSettingValueAsText("ProjectWheelSetting");
                    if (Project.WheelConfiguration != null)
                    {
                        // The chosen wheel's Id is persisted in the application settings, and
                        // saved immediately, only when the wheel row exists on the page.
                        Settings.Default.LastSelectedWheelId = Project.WheelConfiguration.Id;
                        Settings.Default.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Used to clean up gui after "revisit" of settings
        /// </summary>
        private static void UpdateOneReceiverModeSettings()
        {
            // Picks whichever of the two pages exists as the control used for the thread check. If
            // the first lookup fails, settings is reset by the out parameter before the second
            // lookup.
            if (!_settingsCreated.TryGetValue(SettingsTypeEnum.ProjectOverview, out var settings))
            {
                _settingsCreated.TryGetValue(SettingsTypeEnum.ProjectSettings, out settings);
            }

            // Nothing happens unless the receiver mode is Mixed.
            if (settings != null && ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.Mixed)
            {
                // When called off the UI thread, the method re-queues itself asynchronously
                // through BeginInvoke on that control and returns at once. The updates below
                // therefore always run on the control's thread.
                if (settings.InvokeRequired)
                {
                    settings.BeginInvoke(new Action(() => { UpdateOneReceiverModeSettings(); }));
                    return;
                }

                // Each page is looked up again, so a missing overview page does not prevent the
                // project-settings row from being updated, and the reverse.
                if (_settingsCreated.TryGetValue(SettingsTypeEnum.ProjectOverview, out settings))
                {
                    var settingControl = settings.FindSetting("ProjectOverviewSetting");
                    if (settingControl != null)
                    {
                        settingControl.CurrentValue = GetSettingValueAsText("ProjectOverviewSetting");
                    }
                }

                if (_settingsCreated.TryGetValue(SettingsTypeEnum.ProjectSettings, out settings))
                {
                    var settingControl = settings.FindSetting("ReceiverConfigSetting");
                    if (settingControl != null)
                    {
                        settingControl.CurrentValue = GetSettingValueAsText("ReceiverConfigSetting");
                    }
                }
            }
        }
    }
}
