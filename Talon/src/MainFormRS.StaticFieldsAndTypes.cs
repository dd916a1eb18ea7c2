using CommonControls;
using CommonControls.Controls;
using CommonControls.Tools;
using DevExpress.XtraDialogs;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using Microsoft.Win32;
using RaptorData.Defines;
using Prism.Events;
using ReceiverManager.EventArgs;
using Talon.Data.RSData;
using Talon.Dialogs;
using Talon.EventArguments;
using Talon.Helpers.Events;
using Talon.LayoutRecorder;
using Talon.ProcessDataExportColor;
using Talon.ProcessDataResultsHeaderRS;
using Talon.ResultsHeader;
using Talon.Storage;
using Talon.Storage.KnownObjects;
using Talon.Tools;
using static Talon.Utility.GlobalOnline;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talon.Utility;
using Talon.Controls;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Controls;
using Talon.ProcessDataExportADF;
using DevExpress.XtraMap;
using System.Configuration;
using Talon.Update;
using Talon.ViewModel;
using Talon.Update.ConfigurationFileInterceptor;
using Talon.Data;
using QuadaLor.Ethernet.NET;
using RaptorData.Defines.Categories;
using ControlTab = Talon.Configuration.Models.ControlTab;
using Talon.Utility.Check;
using Talon.Utility.Check.Abstractions;
using Talon.Utility.Check.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.XtraEditors;
using DevExpress.Data;
using DevExpress.Map;
using RaptorData.NET;

#nullable enable

namespace Talon
{
    public partial class MainFormRS : RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        /// <summary>
        /// Static and shared by all instances, starting at the enum's default value, which is
        /// whichever member maps to zero. Reordering or renumbering the enum members changes the
        /// starting log level without any change here.
        /// </summary>
        internal static DebugLoggingLevelsEnum _debugLogLevel = default;

        // Resource manager for Strings
        internal static System.Resources.ResourceManager _resourceManager = new("Talon.Properties.Resources", typeof(MainForm).Assembly);

        /// <summary>
        /// Static, so one counter is shared by every instance of this form rather than kept per
        /// window. It is unsigned and starts at zero, so any code that lowers it must not go below
        /// zero, or the value wraps to a very large number.
        /// </summary>
        internal static uint _visibleControls = 0;


        #region Debugging / Instrumentation


        /// <summary>
        /// Objects that for debugging purposes may need to set to short circut execution
        /// </summary>
        public static class DebugSettings
        {
            /// <summary>
            /// All access to HWInterface threads will return with no action
            /// </summary>
            public static bool DisableRadargram = false;
        }


        /// <summary>
        /// List of categories of warnings that can be shownin the warning area on
        /// the status bar.
        /// </summary>
        private enum WarningCategoryEnum
        {
            /// <summary>
            /// This is currently the only warning category, so every status-bar warning falls under
            /// it. Add a member here for each new kind of warning that needs its own category.
            /// </summary>
            ComPortFailure
        }


        /// <summary>
        /// Possible states for the command controller.
        /// </summary>
        private enum CommandModeEnum
        {
            /// <summary>
            /// The default state - all commands which are allowed per other
            /// circumstances like the status bar are allowed.
            /// </summary>
            Default,
            /// <summary>
            /// No commands allowed.
            /// </summary>
            NoCommandsAllowed
        }


        /// <summary>
        /// The possible states of the control buttons.
        /// </summary>
        /// <remarks>
        /// Given that multiple buttons must be reset for each new state, it is easiest
        /// to think of the control buttons as being in several possible states.  So
        /// each enum is actually a state, even though it is named as a button.
        /// </remarks>
        private enum ButtonStateEnum
        {
            /// <summary>
            /// SCANNING RADARVIEWERS, the state when the receivers are being scanned,
            /// and devices added to the device list.
            /// </summary>
            ScanningReceivers = 0,

            /// <summary>
            /// No Scanning.
            /// </summary>
            /// <remarks>This is the last index into the survey buttons</remarks>
            NoScanning = 1,

            /// <summary>
            /// START MEASURE, the state when the program is connected to a device and
            /// not acquiring or alarming but the state allows the measure to start.
            /// </summary>
            StartMeasure = 2,

            /// <summary>
            /// STOP MEASURE, the state when acquisition in on and the user is able to
            /// stop the acquiretion.
            /// </summary>
            StopMeasure = 3,

            /// <summary>
            /// WRITING, the state when the device is acquiring and the user is not
            /// able to stop the acquisition.
            /// </summary>
            WritingData = 4,

            /// <summary>
            /// Special state to update the PulseEcho and SIMD flags from the registry, if necessary.
            /// </summary>
            UpdateBinaryEnum = 5,

            /// <summary>
            /// NothingAllowed, is the state when nothing is permitted to be pressed for example if a BlueTooth port has been removed during scanning.
            /// </summary>
            NothingAllowed = 6
        }


        /// <summary>
        /// Typed delegate for a log-window write: any method wrapped in it must take exactly a log
        /// level and a message, in that order. Changing this signature means changing every method
        /// that is wrapped in it.
        /// </summary>
        private delegate void WriteLogWindowEntryDelegate(LogLevelEnum logLevel, string message);

        #endregion
    }
}
