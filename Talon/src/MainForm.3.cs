/*
 * Declares nested types for MainForm: a static class of debug switches, three private enums for
 * warning categories, button states and command modes, and a delegate type for writing a
 * log-window entry.
 */
using System.Windows.Forms;
using CommonControls;
using DevExpress.XtraDialogs;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using ReceiverManager;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Models;
using Config = Talon.Properties.Settings;
using static RaptorData.ProjectInfo;
using Talon.SettingsServices;

namespace Talon
{
    using CommonControls.EventsBasedService;
    using DevExpress.XtraBars.ToolbarForm;
    using global::DevExpress.XtraGrid.Views.Layout;
    using global::DevExpress.XtraGrid.Views.Layout.Events;
    using Models.Layout;
    using RaptorData;
    using global::TalonForMIP.CustomClasses;

    public partial class MainForm : XtraForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        #region DEBUG SETTINGS

        /// <summary>
        /// Each switch is a public static mutable field, so one value is shared across the whole
        /// process and any code can change it; all of them start as false.
        /// </summary>
        public static class DebugSettings
        {
            public static bool DisableRadargram = false;
            public static bool DisableMap = false;
            public static bool NoWheelPosFromTrace = false;
            public static bool WriteTraceAndWheelTicks = false;
        }

        #endregion

        #region ENUMS & STRUCTURES

        /// <summary>
        /// Only one category is defined so far.
        /// </summary>
        private enum WarningCategoryEnum
        {
            ComPortFailure,
        }

        /// <summary>
        /// The enum lists seven states; it holds no rule about which state may follow which.
        /// </summary>
        private enum ButtonStateEnum
        {
            ScanningReceivers,
            NoScanning,
            StartMeasure,
            StopMeasure,
            WritingData,
            UpdateBinaryEnum,
            NothingAllowed,
        }

        private enum CommandModeEnum
        {
            Default,
            NoCommandsAllowed,
        }

        #endregion

        #region DELEGATES

        /// <summary>
        /// Matches any method that takes a log level and a message text and returns nothing, so
        /// such a method can be stored and invoked through this type.
        /// </summary>
        private delegate void WriteLogWindowEntryDelegate(LogLevelEnum logLevel, string message);

        #endregion
    }
}
