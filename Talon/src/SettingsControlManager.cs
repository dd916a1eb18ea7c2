using DevExpress.XtraEditors.DXErrorProvider;
using QuadaLor.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Windows.Forms;
using Talon.Controls;
using Talon.DialogBoxes;

namespace Talon
{


    /// <summary>
    /// This class is to manage the generation of Setting control that are nested in a container
    /// </summary>
    public static partial class SettingsControlManager
    {
        #region Fields

        /// <summary>
        /// The project in which these settings exist for
        /// </summary>
        public static IProject Project;

        /// <summary>
        /// This is data to display errors
        /// </summary>
        private static Dictionary<ErrorCategoryEnum, string> _errorsToDisplay = null;

        /// <summary>
        /// Floating overlay that hovers over radar data
        /// </summary>
        private static Form _overlayForm = null;

        /// <summary>
        /// User selection form that is in charge of box creation to select radar/gps sources
        /// </summary>
        private static SelectionForm _overlaySelectionForm = null;

        /// <summary>
        /// Positioning service for live updates of a moving marker (LiveGpsDataIndicator)
        /// </summary>
        private static readonly IPositioningSystemService _positioningSystemService;

        /// <summary>
        /// Reference to ReceiverManager to pass information as needed
        /// </summary>
        private static IReceiverManager _receiverManager;

        /// <summary>
        /// A method to request that the owning control place a new control of the type we specify
        /// </summary>
        private static Action<Control, string, ControlTypeEnum, Action<object, CloseWithObjectEventArgs>> _requestControlPlacementCallback = null;

        /// <summary>
        /// Optional control for displaying data between devices
        /// </summary>
        private static SettingWithSerialDataResultControl _serialDataViewer = null;

        /// <summary>
        /// Tracking value if we have attached our listener for SerialDataHit
        /// </summary>
        private static bool _serialListenerAttached = false;

        /// <summary>
        /// TRUE if we are operating on an unsaved project
        /// </summary>
        private static bool _settingsAreForNewProject = false;

        /// <summary>
        /// Show a group of communication settings that are usually hidden
        /// </summary>
        private static bool _showAdvancedCommunicationSettings = false;

        /// <summary>
        /// Dictionary list of all permanent settings controls created
        /// </summary>
        private static readonly Dictionary<SettingsTypeEnum, SettingContainerListControl> _settingsCreated = new Dictionary<SettingsTypeEnum, SettingContainerListControl>();

        /// <summary>
        /// Unit system for setting things like radar cable length
        /// </summary>
        private static UnitSystemEnum _unitSystem = default;

        /// <summary>
        /// The receiver I last attached to
        /// </summary>
        private static IReceiverInfo _receiverEventAttachedTo = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Listen for changes to the external appliance serial settings and resolve the positioning service
        /// </summary>
        static SettingsControlManager()
        {
            // The subscription is made once, when the type is first used, and is never removed, so
            // it lasts for the lifetime of the application domain.
            CoreService.SerialPortSettingsForExternalAppliance.SerialSettingsChanged += SerialPortSettingsForExternalAppliance_SerialSettingsChanged;
            // GetRequiredService throws when no positioning service is registered, so the first
            // use of this class fails unless Program.ServiceProvider has already been built with
            // that registration. The static constructor then fails as a whole, and every later
            // access to the class throws as well.
            _positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Attach the ReceiverManager so we can perform operations on it as we need it
        /// </summary>
        public static IReceiverManager ReceiverManager
        {
            // May return null until a manager has been assigned.
            get { return _receiverManager; }
            set
            {
                // Setting the same manager again does nothing, so its handlers are never
                // subscribed twice and scanning or receiver list changes are not handled twice.
                if (_receiverManager != value)
                {
                    // Detach
                    if (_receiverManager != null)
                    {
                        // Unsubscribe from the outgoing manager before replacing it, so it can no
                        // longer reach these static handlers and a manager that has been swapped
                        // out does not keep driving the settings panels.
                        _receiverManager.ScanningStateChangedEvent -= ReceiverManager_ScanningStateChangedEvent;
                        _receiverManager.ReceiverListChangedEvent -= ReceiverManager_ReceiverListChangedEvent;
                    }

                    // Reassign
                    _receiverManager = value;

                    // Reattach
                    if (_receiverManager != null)
                    {
                        // A null value leaves the manager detached with no handlers attached, and
                        // a later non-null assignment subscribes again from scratch.
                        _receiverManager.ScanningStateChangedEvent += ReceiverManager_ScanningStateChangedEvent;
                        _receiverManager.ReceiverListChangedEvent += ReceiverManager_ReceiverListChangedEvent;
                    }
                }
            }
        }

        #endregion Properties
    }
}
