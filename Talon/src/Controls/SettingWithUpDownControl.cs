/*
 * Edits one numeric setting through a titled spin editor. The setting is fixed at construction by
 * SettingType, and its target is a project, a channel configuration view model or a map object
 * definition, each supplied by its own LoadData overload; the project can also come through the
 * constructor. RefreshData fills in the title, format, limits, increment and value for that
 * setting, converting stored metric values into the display unit system, with EnableEvents cleared
 * so these writes are not taken as edits. A user edit is converted back, written to the target and
 * reported through ValueChanged, and an error result set by a handler is shown in a message box.
 * Either a LoadData call or the Load event, whichever comes first, triggers the first refresh.
 */
using DevExpress.LookAndFeel;
using DevExpress.Mvvm;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using Talon.ViewModels;
using System;
using System.Windows.Forms;
using System.Windows;
using Talon.Properties;
using CommonControls;
using Resources = QuadaLor.Language.Resources;

namespace Talon.Controls
{
    public partial class SettingWithUpDownControl : XtraUserControl, ISettingComponent
    {
        /// <summary>
        /// Selects the branch taken in both RefreshData and the edit handler. ForDesign has no case
        /// in either switch, so the editor keeps its designer values. Runs and Stacks have no case
        /// in the edit handler, so their edits are only reported through ValueChanged and are not
        /// written to any target.
        /// </summary>
        public enum SettingTypeEnum
        {
            ForDesign = 0,
            ChannelAntennaSeparation = 1,
            ChannelSeparation = 2,
            ReceiverCount = 3,
            Depth = 4,
            PositionPoleHeight = 5,
            Runs = 6,
            Samples = 7,
            Stacks = 8,
            SurfaceFeatureSize = 9,
            SurfaceFeatureWidth = 10,
            TimeInterval = 11,
            TrigInterval = 12,
        }
        /// <summary>
        /// The unit system is read from settings once and stored read-only, so changing
        /// UnitSystemMetric later does not affect an existing control. Every setting type other
        /// than Depth dereferences its target in RefreshData without a null check, so the target
        /// must be set before the first refresh.
        /// </summary>
        public SettingWithUpDownControl(string identifier,IProject project = null, SettingTypeEnum type = SettingTypeEnum.ForDesign)
        {
            InitializeComponent();
            _identifier = identifier;
            Project = project;
            unitSystem = Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
            SettingType = type;
        }
        /// <summary>
        /// Target for ReceiverCount, ChannelSeparation and ChannelAntennaSeparation; it is set only
        /// by the matching LoadData overload.
        /// </summary>
        ChannelConfigListViewModel ChannelConfig;
        /// <summary>
        /// Set by any LoadData call or by the first Load event. Once it is set, the Load handler
        /// does nothing, so the look-and-feel change there only happens when Load comes before any
        /// LoadData.
        /// </summary>
        bool loadComplete = false;
        /// <summary>
        /// Copied into every ValueChanged event so handlers can tell which setting fired.
        /// </summary>
        private readonly string _identifier;

        /// <summary>
        /// Raised after each user edit, once the target has been written. A handler can set result
        /// on the args to report an error, which the edit handler then shows.
        /// </summary>
        public event EventHandler<BaseSettingControl.NewValueEventArgs<double>> ValueChanged;

        IProject Project;
        readonly SettingTypeEnum SettingType;
        /// <summary>
        /// Target for SurfaceFeatureWidth and SurfaceFeatureSize.
        /// </summary>
        MapObjectDefinition _surfaceFeature;
        /// <summary>
        /// Cleared for the whole of RefreshData so that programmatic Value assignments reaching
        /// EditValueChanged are ignored and not written back to the target.
        /// </summary>
        private bool EnableEvents = true;
        private readonly UnitSystemEnum unitSystem;

        /// <summary>
        /// Drops all subscribers; the editor's value and the targets are left as they are.
        /// </summary>
        public void CleanUp()
        {
            ValueChanged = null;
        }

        /// <summary>
        /// Each overload replaces only its own target and refreshes at once.
        /// </summary>
        public void LoadData(IProject project)
        {
            Project = project;
            loadComplete = true;
            RefreshData();
        }
        public void LoadData(MapObjectDefinition surfaceFeature)
        {
            _surfaceFeature = surfaceFeature;
            loadComplete = true;
            RefreshData();
        }

        public void LoadData(ChannelConfigListViewModel channelConfig)
        {
            ChannelConfig = channelConfig;
            loadComplete = true;
            RefreshData();
        }
        /// <summary>
        /// The limits and increment are set before Value in each branch, so the value is assigned
        /// against the bounds meant for this setting.
        /// </summary>
        public void RefreshData()
        {
            EnableEvents = false;

            switch (SettingType)
            {
                case SettingTypeEnum.Depth:
                    // When the scale is Depth the field is a depth; for any other scale the title
                    // reads as a time window in nanoseconds.
                    DepthScaleEnum depthScale = (DepthScaleEnum)Settings.Default.ScaleUnitForDepthInRadarGram;
                    if (depthScale == DepthScaleEnum.Depth)
                        this.labelControlTitle.Text = $"{Resources.Depth_Text}({Constants.DistanceUnitStringMeterOrFeet}):";
                    else
                        this.labelControlTitle.Text = $"{Resources.TimeWindow_Text} (ns):";
                    // Stays 0 whenever no frequency and run count can be found below, and the
                    // editor then shows 0.
                    double value = 0;
                    this.upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeetHighPrecision, 0.1m);
                    // This literal fallback id is kept only when the project has neither a
                    // non-empty channel configuration nor any receivers; it is then used to look
                    // up receiver-type defaults.
                    uint receiverId = 45;
                    // A non-empty channel configuration takes precedence over the project's
                    // current receiver.
                    if (Project != null && Project.ChannelConfiguration != null && Project.ChannelConfiguration.Count > 0)
                    {
                        receiverId = Project.ChannelConfiguration.ReceiverId;
                    }
                    else if (Project != null && Project.ReceiverList.Count > 0)
                    {
                        receiverId = Project.CurrentReceiverId;
                    }
                    // A zero receiver id skips the calculation, which leaves the value at 0 and
                    // MaxValue unchanged.
                    if (Project !=null && receiverId != 0)
                    {
                        long adcFrequency = 0;
                        uint runs = 0;
                        // Sources in order of precedence: the first receiver in the list, then the
                        // defaults for the receiver type, then the channel configuration.
                        if(Project.ReceiverList.Count >0)
                        {
                            adcFrequency = Project.ReceiverList[0].AdcFrequency;
                            runs = Project.ReceiverList[0].Runs;
                        }
                        else if(receiverId != 0 && CoreService.GetDefaultsForReceiverType(receiverId) != null)
                        {
                            DefaultsPerReceiverId rd = CoreService.GetDefaultsForReceiverType(receiverId);
                            adcFrequency = rd.AdcFrequency;
                            runs = rd.Runs;
                        }
                        else if (Project.ChannelConfiguration != null)
                        {
                            adcFrequency = Project.ChannelConfiguration.AdcFrequency;
                            runs = Project.ChannelConfiguration.Runs;
                        }

                        // Both must be positive; otherwise the depth cannot be derived and the
                        // value stays 0.
                        if (adcFrequency > 0 && runs > 0)
                        {
                            // Converts the project's sample count into a depth or time. Only a
                            // depth is converted from meters into the display unit.
                            value = Utility.GetDepthFromSamples(depthScale, adcFrequency, runs, Project.Samples, Settings.Default.SoilVelocity);
                            if (depthScale == DepthScaleEnum.Depth)
                                value = CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, value);
                            // The upper limit is the depth or time reached by 1920 samples, using
                            // the same frequency, run count and soil velocity, and converted the
                            // same way as the value.
                            double maxValue = Utility.GetDepthFromSamples(depthScale, adcFrequency, runs, 1920, Settings.Default.SoilVelocity);
                            if (depthScale == DepthScaleEnum.Depth)
                                maxValue = CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, maxValue);
                            upDownNumericEdit.Properties.MaxValue = (decimal)maxValue;
                        }
                    }
                    // The step is 0.1 in meters; for the Depth scale it is converted into the
                    // display unit.
                    double increment = 0.1;
                    if (depthScale == DepthScaleEnum.Depth)
                    {
                        this.upDownNumericEdit.Properties.Increment = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, increment);
                    }
                    else
                    {
                        // For scales other than Depth, a 0.1 step is converted to a
                        // whole sample count and back, so each spin moves by a whole number of
                        // samples.
                        int sampleIncrease = Utility.GetSamplesFromDepthForProject(Project, DepthScaleEnum.Depth, Constants.UnitSystem, CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, increment), Settings.Default.SoilVelocity);
                        var valueTemp = Utility.GetDepthFromSamplesForProject(Project, depthScale, sampleIncrease, Settings.Default.SoilVelocity);
                        this.upDownNumericEdit.Properties.Increment = (decimal)valueTemp;
                    }
                    // Assigned last, after MaxValue and Increment are in place.
                    this.upDownNumericEdit.Value = (decimal)value;
                    break;
                case SettingTypeEnum.ReceiverCount:
                    labelControlTitle.Text = Resources.ReceiverCount_Text;
                    // Whole numbers only, in steps of 1; the value comes from the channel
                    // configuration.
                    upDownNumericEdit.Properties.Increment = 1;
                    upDownNumericEdit.Properties.IsFloatValue = false;
                    upDownNumericEdit.Value = ChannelConfig.ReceiverCount;
                    break;
                case SettingTypeEnum.Runs:
                    labelControlTitle.Text = Resources.Runs_Text;
                    // Steps of 2 from 2 to 512. The first receiver's run count is shown, or 32
                    // when the project has no receivers.
                    upDownNumericEdit.Properties.Increment = 2;
                    upDownNumericEdit.Properties.IsFloatValue = false;
                    upDownNumericEdit.Properties.MinValue = 2;
                    upDownNumericEdit.Properties.MaxValue = 512;
                    if (Project.ReceiverList.Count > 0)
                        upDownNumericEdit.Value = Project.ReceiverList[0].Runs;
                    else
                        upDownNumericEdit.Value = 32;
                    break; 
                case SettingTypeEnum.Samples:
                    labelControlTitle.Text = Resources.Samples_Text;
                    upDownNumericEdit.Properties.Increment = 1;
                    upDownNumericEdit.Properties.IsFloatValue = false;
                    // Whole sample counts up to 2047, taken straight from the project.
                    upDownNumericEdit.Properties.MaxValue = 2047;
                    upDownNumericEdit.Value = Project.Samples;
                    break;
                case SettingTypeEnum.Stacks:
                    labelControlTitle.Text = Resources.Stacks_Text;
                    upDownNumericEdit.Properties.Increment = 1;
                    upDownNumericEdit.Properties.IsFloatValue = false;
                    // Whole numbers from 1 to 512. Without receivers, the editor shows the maximum
                    // of 512.
                    upDownNumericEdit.Properties.MinValue = 1;
                    upDownNumericEdit.Properties.MaxValue = 512;
                    if (Project.ReceiverList.Count > 0)
                        upDownNumericEdit.Value = Project.ReceiverList[0].Stacks;
                    else
                        upDownNumericEdit.Value = upDownNumericEdit.Properties.MaxValue;
                    break;
                case SettingTypeEnum.ChannelAntennaSeparation:
                    labelControlTitle.Text = $"{Resources.RxTxDistance_Text} ({Constants.DistanceUnitStringMeterOrInch})";
                    // Stored in meters and shown in meters or inches, in steps of 0.01.
                    upDownNumericEdit.Properties.Increment = (decimal)0.01;                    
                    upDownNumericEdit.Value = (decimal)Utility.ConvertToMeterOrInchFromMeters(unitSystem, ChannelConfig.AntennaSeparation);
                    upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);                    
                    break;
                case SettingTypeEnum.ChannelSeparation:
                    labelControlTitle.Text = $"{Resources.ChannelSeparation_Text} ({Constants.DistanceUnitStringMeterOrFeet})";
                    // The minimum channel separation is the channel width for the receiver type's
                    // placement defaults, or 0.01 when the receiver type has no defaults.
                    DefaultsPerReceiverId dr = CoreService.GetDefaultsForReceiverType(ChannelConfig.ReceiverId);
                    if (dr != null)
                    {
                        // The receiver's defaults for the placement type (its indexer), or those of
                        // the default placement type when it has none, as
                        // ChannelConfigListViewModel.SetDefaultValuesForChannelType takes them (a
                        // new configuration's evenly spaced line has no entry).
                        var propertiesPerPlacementType = dr[ChannelConfig.ArrayPlacementType] ?? dr[default(ArrayPlacementTypeEnum)];
                        upDownNumericEdit.Properties.MinValue = (decimal)propertiesPerPlacementType.ChannelWidth;
                    }
                    else
                        upDownNumericEdit.Properties.MinValue = (decimal)0.01;                                       
                    // The upper limit is 10 in whichever unit is displayed.
                    upDownNumericEdit.Properties.MaxValue = (decimal)10;
                    upDownNumericEdit.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, ChannelConfig.ChannelSeparation);
                    upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);
                    break;
                case SettingTypeEnum.PositionPoleHeight:
                    labelControlTitle.Text = $"{Resources.PositionPoleHeight_Text} ({Constants.DistanceUnitStringMeterOrFeet})";                    
                    // Shown in meters or feet; the format, increment and limits are left as the
                    // editor already has them.
                    upDownNumericEdit.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, Project.PositionPoleHeight);
                    break;
                case SettingTypeEnum.TimeInterval:
                    // Outside developer mode the editor shows a rate, which is the reciprocal of
                    // the interval; for example, 0.05 s gives 20 traces per second. An infinite
                    // interval has no finite rate, so 20 is shown instead.
                    if (!Settings.Default.DeveloperMode)
                    {
                        labelControlTitle.Text = Resources.TracesPerSecond_Text;
                        upDownNumericEdit.SetNumericFormat(FormatTypeEnum.NumberFullInteger, 1);
                        upDownNumericEdit.Properties.MinValue = 1;
                        upDownNumericEdit.Properties.MaxValue = 1000;
                        if (double.IsInfinity(Project.TriggerIntervalTime))
                        {
                            upDownNumericEdit.Value = 20;
                        }
                        else
                        {
                            upDownNumericEdit.Value = (decimal)(1 / Project.TriggerIntervalTime);
                        }
                    }
                    else
                    {
                        // In developer mode the interval is shown directly in seconds.
                        labelControlTitle.Text = "Time between trace (s):";
                        upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);
                        upDownNumericEdit.Value = (decimal)Project.TriggerIntervalTime;
                    }
                    break;
                case SettingTypeEnum.TrigInterval:
                    labelControlTitle.Text = $"{Resources.TrigInterval_Text} ({Constants.DistanceUnitStringMeterOrInch})";
                    upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);
                    // Stored in meters and shown in meters or inches.
                    upDownNumericEdit.Value = (decimal)Utility.ConvertToMeterOrInchFromMeters(unitSystem, Project.TriggerDistanceInMetersForWheel);
                    break;
                case SettingTypeEnum.SurfaceFeatureWidth:
                    labelControlTitle.Text = $"{Resources.LineWidth_Text} ({Constants.DistanceUnitStringMeterOrFeet})";
                    upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);
                    // Width and symbol size are stored in meters and shown in meters or feet.
                    upDownNumericEdit.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, _surfaceFeature.Width);
                    break;
                case SettingTypeEnum.SurfaceFeatureSize:
                    labelControlTitle.Text = $"{Resources.PointSize_Text} ({Constants.DistanceUnitStringMeterOrFeet})";
                    upDownNumericEdit.SetNumericFormat(FormatTypeEnum.LengthMeterOrFeet, 0.01m);
                    upDownNumericEdit.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, _surfaceFeature.SymbolSize);
                    break;
            }
            // The repaint runs while events are still off, and events are switched back on only
            // after it.
            InvalidateControl();
            EnableEvents = true;
        }

        public void InvalidateControl()
        {
            upDownNumericEdit.Invalidate(true);
        }

        /// <summary>
        /// Only Depth reassigns value, so the event's newValue is in meters for the Depth scale but
        /// stays in the displayed unit for every other branch. Edits arriving while EnableEvents is
        /// cleared are dropped completely, and no event is raised for them.
        /// </summary>
        private void UpDownNumericEdit_EditValueChanged(object sender, EventArgs e)
        {
            double value = 0;
            if (EnableEvents)
            {
                value = (double)((CommonControls.UpDownNumericEdit)sender).Value;
                object newReturn = null;
                switch (SettingType)
                {
                    case SettingTypeEnum.Depth:
                        DepthScaleEnum depthScale = (DepthScaleEnum)Settings.Default.ScaleUnitForDepthInRadarGram;
                        // Depth is converted to meters only for the Depth scale (once: the sample
                        // conversion takes it as metric); any other scale passes the value
                        // straight to the sample conversion.
                        if (depthScale == DepthScaleEnum.Depth)
                            value = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, value);
                        // A result of zero or less leaves Project.Samples unchanged.
                        var valueSample = Utility.GetSamplesFromDepthForProject(Project, depthScale, UnitSystemEnum.Metric, value, Settings.Default.SoilVelocity);
                        if (valueSample > 0)
                        {
                            Project.Samples = (ushort)valueSample;
                        }
                        // The literal fallback key stays when the project has no receivers;
                        // otherwise the first receiver's AntennaID is used.
                        uint receiverTypeKey = 45;
                        if (Project.ReceiverList != null && Project.ReceiverList.Count > 0)
                        {
                            receiverTypeKey = (Project.ReceiverList.Count > 0) ? Project.ReceiverList[0].AntennaID : Project.ChannelConfiguration.ReceiverId;
                        }
                        // The depth is recomputed from the stored sample count, so the saved
                        // default is always in meters on the Depth scale and reflects rounding to
                        // whole samples. If Samples was not updated, the previous depth is saved.
                        var newValueInMeters = Utility.GetDepthFromSamplesForProject(Project, DepthScaleEnum.Depth, Project.Samples, Settings.Default.SoilVelocity);
                        Helper.SaveDefaultMeasureDepthForReceiver(receiverTypeKey, newValueInMeters);
                        break;
                    case SettingTypeEnum.PositionPoleHeight:
                        Project.PositionPoleHeight = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, value);
                        // The log records the displayed value, not the converted meters.
                        Logger.WriteLog(LogLevelEnum.Info, $"Position pole height changed to {value} by the user!");
                        break;
                    case SettingTypeEnum.Samples:
                        Project.Samples = (ushort)value;
                        break;
                    case SettingTypeEnum.TimeInterval:
                        if (!Settings.Default.DeveloperMode)
                        {
                            // Converts a rate back to seconds per trace; for example, 20 traces
                            // per second gives 0.05. The editor's minimum of 1 keeps the divisor
                            // from being zero.
                            var convertedValue = 1/value;
                            Project.TriggerIntervalTime = convertedValue;
                        }
                        else
                            Project.TriggerIntervalTime = value;
                        break;
                    case SettingTypeEnum.TrigInterval:
                        Project.TriggerDistanceInMetersForWheel = Utility.ConvertToMeterFromMeterOrInch(unitSystem, value);
                        break;
                    case SettingTypeEnum.ReceiverCount:
                        ChannelConfig.SetReceiverCount((int)value);
                        // Only ReceiverCount and ChannelSeparation pass the view model as
                        // handledObject; every other branch passes null.
                        newReturn = ChannelConfig;
                        break;
                    case SettingTypeEnum.ChannelAntennaSeparation:
                        ChannelConfig.AntennaSeparation = Utility.ConvertToMeterFromMeterOrInch(unitSystem, value);
                        break;
                    case SettingTypeEnum.ChannelSeparation:
                        ChannelConfig.ChannelSeparation = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, value);
                        newReturn = ChannelConfig;
                        break;
                    case SettingTypeEnum.SurfaceFeatureWidth:
                        _surfaceFeature.Width = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, value);
                        break;
                    case SettingTypeEnum.SurfaceFeatureSize:
                        _surfaceFeature.SymbolSize = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, value);
                        break;
                }
                // The args carry Project even when the target is a channel configuration or a
                // surface feature, and it may be null then.
                var settingsValueChangedArgs = new BaseSettingControl.NewValueEventArgs<double>(Project, _identifier, handledObject: newReturn, newValue: value);
                ValueChanged?.Invoke(this, settingsValueChangedArgs);
                // A result is only present when a handler set one; a null result means the change
                // is treated as a success.
                if (settingsValueChangedArgs.result != null && settingsValueChangedArgs.result.IsError)
                {
                    System.Windows.MessageBox.Show($"Change of value failed: {settingsValueChangedArgs.result.Error}");
                }
            }
        }

        /// <summary>
        /// Refreshes only when no LoadData has already done so; turning off the default look and
        /// feel lets the editor use its own appearance.
        /// </summary>
        private void SettingWithUpDownControl_Load(object sender, EventArgs e)
        {
            if (!loadComplete)
            {
                loadComplete = true;
                this.upDownNumericEdit.LookAndFeel.UseDefaultLookAndFeel = false;
                RefreshData();
            }
        }
    }
}
