/*
 * Holds the data objects used to ask for a settings panel to be built or shown, and the static
 * handlers that react when the user picks or edits a setting. SettingSelected is the main callback
 * for selection dialogs. It branches on the setting identifier string and writes the choice into
 * the project, a wheel, a channel view model or a receiver. It then refreshes the shown text in
 * the matching container from the shared _settingsCreated dictionary and calls
 * SettingControlLocationRequest. Surface-feature editing runs as a chain: a click opens a panel or
 * input form, and a closed callback updates captions and indicator colors. Many lookups index
 * _settingsCreated directly, so the container types they name must already exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Properties;
using Talon.ViewModels;

namespace Talon
{
	public static partial class SettingsControlManager
	{
		#region Subtypes

		/// <summary>
		/// Error categories; ComPort is its only member.
		/// </summary>
		public enum ErrorCategoryEnum
		{
			ComPort
		}

		/// <summary>
		/// Tells the placement callback how a requested control is hosted: as an input form, or as
		/// a settings panel with or without a back button.
		/// </summary>
		public enum ControlTypeEnum
		{
			InputForm,
			SettingsWithoutBackButton,
			SettingsWithBackButton
		}

		/// <summary>
		/// Describes one request to show a control, passed to SettingControlLocationRequest by the
		/// handlers below.
		/// </summary>
		public class SettingDisplayInfo
		{
			public System.Windows.Forms.Control ControlToDisplay;
			public System.Windows.Forms.Control ControlWhereToDisplay;
			public string Caption;
			public ControlTypeEnum ControlType;
			public Action<object, CloseWithObjectEventArgs> SettingClosedCallback;
			public bool UseSpecifiedControlWhereToDisplay;
			public bool SupressDialogResult;
			public string Identifier;
			public object UserData;

			/// <summary>
			/// Only the four placement values come from the caller. There is no callback, no user
			/// data and no suppression, and Identifier stays null until it is assigned after
			/// construction.
			/// </summary>
			public SettingDisplayInfo( System.Windows.Forms.Control controlToDisplay, System.Windows.Forms.Control controlWhereToDisplay, string caption, ControlTypeEnum controlType )
			{
				ControlToDisplay = controlToDisplay;
				ControlWhereToDisplay = controlWhereToDisplay;
				Caption = caption;
				ControlType = controlType;
				SettingClosedCallback = null;
				UseSpecifiedControlWhereToDisplay = false;
				SupressDialogResult = false;
				UserData = null;
			} //SettingDisplayInfo
		}

		/// <summary>
		/// Parameters for CreateSettings. Fields not set in an object initializer keep their
		/// defaults, except ShowErrors, which starts as true.
		/// </summary>
		public class SettingsData
		{
			public SettingsTypeEnum SettingType;
			public IProject Project;
			public bool Clear;
			public int Option;
			public Action<object> SelectionCallback;
			public object SettingObject;
			public bool ShowErrors = true;
		}

		#endregion Subtypes

		#region Methods & Functions

		/// <summary>
		/// Handles a closed selection dialog. Only an OK result is acted on. SettingIdentifier
		/// picks the case, and SelectedItemId carries the chosen option as a string. Many cases
		/// parse it with Enum.Parse, which throws on null or on a name the enum lacks, so some
		/// cases check for null first. reloadSettings names the container whose row for this
		/// identifier is rewritten after the switch. Every break, including the early ones for
		/// unchanged values, still reaches that refresh and the final
		/// SettingControlLocationRequest.
		/// </summary>
		private static void SettingSelected(object arg1, CloseWithObjectEventArgs eventArgs)
		{
			if (eventArgs.Result != DialogResult.OK)
				return;

			SelectionInfo selectedItem = eventArgs.SelectionInfo;
			// NewProject is the default reload target. When a case leaves it unchanged, the final
			// refresh runs only if a NewProject container has been created.
			SettingsTypeEnum reloadSettings = SettingsTypeEnum.NewProject;

			switch (selectedItem.SettingIdentifier)
			{
				case "ProjectChannel":
					Guid id;
					// A SelectedItemId that is not a valid Guid skips the change without error.
					// SingleOrDefault passes null when no defined channel configuration has that
					// Id.
					if (Guid.TryParse(selectedItem.SelectedItemId, out id))
					{
						ChannelConfigSelected(CoreService.DefinedChannelConfigurations.SingleOrDefault(o => o.Id == id));
					}
					break;

				case "ProjectWheelSetting":

					if (Guid.TryParse(selectedItem.SelectedItemId, out id))
					{
						// Besides applying the wheel, this redirects the final refresh to the
						// AcquireSettings container. It also reloads that container's wheel row
						// data, and FindSetting must return a row there.
						WheelSelected(CoreService.DefinedWheels.SingleOrDefault(o => o.Id == id));

                        reloadSettings = SettingsTypeEnum.AcquireSettings;
						BaseSettingControl baseSettingControl = _settingsCreated[reloadSettings].FindSetting("ProjectWheelSetting");
						baseSettingControl.RefreshData();
					}
					break;

				case "ChannelArrayPlacementType":
					ChannelConfigListViewModel model = (ChannelConfigListViewModel)eventArgs.HandledObject;

					// Changing the placement type resets the channel defaults before the channel
					// view is rebuilt. That way the rebuilt view shows values that fit the new
					// type.
					model.ArrayPlacementType = (ArrayPlacementTypeEnum)Enum.Parse(typeof(ArrayPlacementTypeEnum), selectedItem.SelectedItemId);
					model.SetDefaultValuesForChannelType();

					reloadSettings = SettingsTypeEnum.ChannelConfiguration;
					RefreshChannelSettings(model);
					reloadSettings = SettingsTypeEnum.ChannelConfiguration;
					break;

				case "ReceiverType":
					ChannelConfigListViewModel model2 = (ChannelConfigListViewModel)eventArgs.HandledObject;

					// The receiver type arrives as a decimal number string, for example "3" gives
					// ReceiverId 3. Convert.ToUInt32 throws on text that is not a number.
					model2.ReceiverId = Convert.ToUInt32(selectedItem.SelectedItemId);
					model2.SetDefaultValuesForChannelType();

					RefreshChannelSettings(model2);
					reloadSettings = SettingsTypeEnum.ChannelConfiguration;
					break;

				case "TotalStationIncomingUnitSettings":
					UnitSystemEnum incomingUnit;
					// On an unknown unit name the project keeps its current unit, but the display
					// row is still rewritten from the project value.
					if (Enum.TryParse(selectedItem.SelectedItemId, out incomingUnit))
					{
						Project.UnitSystemForTotalStation = incomingUnit;
					}

					BaseSettingControl dispSetting = _settingsCreated[SettingsTypeEnum.PositioningSettings].FindSetting("TotalStationIncomingUnitSettings");
					dispSetting.CurrentValue = GetSettingValueAsText("TotalStationIncomingUnitSettings");

					break;

				case "PositioningSystemSetting":

					PositioningSystemEnum selPosSyst = (PositioningSystemEnum)Enum.Parse(typeof(PositioningSystemEnum), selectedItem.SelectedItemId);
					// Picking the system already in use does nothing here. Otherwise the row text
					// is updated and the settings for the new system are shown. Only then are the
					// project settings written, so the display change comes first.
					if (Project.PositioningSystem == selPosSyst)
						break;

					Project.PositioningSystem = selPosSyst;
					dispSetting = _settingsCreated[SettingsTypeEnum.PositioningSettings].FindSetting("PositioningSystemSetting");
					dispSetting.CurrentValue = Project.PositioningSystem.ToString();

					ShowSettingsForPositioningSystem(selPosSyst, true);

					Project.CheckAndWriteProjectSettings();
					break;

				case "TriggerTypeSetting":

					if (selectedItem.SelectedItemId == null)
						break;

					TriggerSourceEnum selTriggerType = (TriggerSourceEnum)Enum.Parse(typeof(TriggerSourceEnum), selectedItem.SelectedItemId);
					if (Project.TriggerSourceType == selTriggerType)
						break;

					// The old trigger type is kept before it is overwritten, because
					// CreateSettingsForTriggerType receives it together with the project.
					TriggerSourceEnum prevTriggerType = Project.TriggerSourceType;
					Project.TriggerSourceType = selTriggerType;

					//Update the small trigger source part in the overview pane...
					dispSetting = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("AcquireOverviewSetting");
					dispSetting.CurrentValue = Project.TriggerSourceType.ToString();
					// Time triggers use the clock icon, and every other source uses the wheel
					// icon. The overview row and the acquire row get the same value and icon.
					dispSetting.Icon = Project.TriggerSourceType == TriggerSourceEnum.Time ? Properties.Resources.time_32x32 : Properties.Resources.wheel_second_icon;

					dispSetting = _settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("TriggerTypeSetting");
					dispSetting.CurrentValue = Project.TriggerSourceType.ToString();
					dispSetting.Icon = Project.TriggerSourceType == TriggerSourceEnum.Time ? Properties.Resources.time_32x32 : Properties.Resources.wheel_second_icon;

					SettingContainerListControl cont = _settingsCreated[SettingsTypeEnum.AcquireSettings];
					// Painting is suspended on the acquire container, and on its parent, while
					// extra settings may be added. Afterwards it is resumed, invalidated and the
					// parent refreshed, so the list is redrawn once.
					SuspendPainting(cont);

					BaseSettingsContainerControl extraSettings = CreateSettingsForTriggerType(Project, prevTriggerType, _settingsAreForNewProject);
					if (extraSettings != null)
					{
						cont.AddSettings(extraSettings);
					}

					ResumePainting(cont);
					cont.InvalidateAll();
					cont.Parent.Refresh();

					// The chosen trigger source is stored as its byte value in user settings, so
					// it is remembered beyond this project.
					Settings.Default.LastSetTriggerType = (byte)Project.TriggerSourceType;
					Settings.Default.Save();

					break;

				case "WheelCalibrationSetting":

					string clickedItemText = selectedItem.SelectedItemId;

					WheelInfo wheel = (WheelInfo)eventArgs.HandledObject;

					bool updateValue = false;

					// The Cancel option leaves updateValue false, so the wheel and its display row
					// stay unchanged.
					if (clickedItemText != "Cancel")
					{
						if (clickedItemText == "ManualCalibration")
						{
							TextInputForm textEntryForm = new TextInputForm(QuadaLor.Language.Resources.M_ManualCalibrationInputInfo_Text) { TextInputFormat = TextInputForm.TextInputFormatEnum.NumbericWith2Decimals };

							if (wheel.IsValidCalibration)
							{
								// The input starts as a signed value, calibration times Direction,
								// and only when the current calibration is valid.
								textEntryForm.TextEntered = (wheel.calibration * wheel.Direction).ToString();
							}

							textEntryForm.StartPosition = FormStartPosition.CenterScreen;
							if (textEntryForm.ShowDialog() == DialogResult.OK &&
								 double.TryParse(textEntryForm.TextEntered, out var newCalibration))
							{
								// The sign of the entry becomes Direction and the magnitude
								// becomes Calibration. For example, -2.5 gives Direction -1 and
								// Calibration 2.5, while 0 gives Direction 1 and Calibration 0.
								// Text that does not parse as a double changes nothing.
								wheel.Direction = (sbyte)(newCalibration < 0 ? -1 : 1);
								wheel.Calibration = Math.Abs(newCalibration);
								updateValue = true;
							}
						}
						else
						{
							// Every calibration other than manual needs a project with at least
							// one receiver and a master receiver. Otherwise only a warning is
							// shown.
							if (Project == null || Project.ReceiverList.Count == 0 || !Project.ReceiverList.ArrayInformation.DoesMasterReceiverExist())
							{
								XtraMessageBox.Show(QuadaLor.Language.Resources.Error_NoReceiversOrNoMasterForWheelCalibration_Text, QuadaLor.Language.Resources.WheelCalibration_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							else
							{
								WheelCalibrationForm.ModeEnum mode;
								switch (clickedItemText)
								{
									case "DistanceCalibration":
										mode = WheelCalibrationForm.ModeEnum.CalibrationWithManualDistance;
										break;

									case "PositionSystemCalibration":
										mode = WheelCalibrationForm.ModeEnum.PositioningSystem;
										break;

									default:
										mode = WheelCalibrationForm.ModeEnum.None;
										break;

								}

								// Any option name outside the two known calibrations maps to None
								// and produces a message instead of a form. Only an OK result from
								// the calibration form marks the value for update.
								if (mode != WheelCalibrationForm.ModeEnum.None)
								{
									WheelCalibrationForm wcForm = new WheelCalibrationForm(Project, ReceiverManager, wheel, mode, Project.ExternalGpsArrayIndex);
									if (wcForm.ShowDialog() == DialogResult.OK)
									{
										updateValue = true;
									}
								}
								else
								{
									XtraMessageBox.Show($"Calibration mode not supported:{clickedItemText}! Please contact Contoso Support!");
								}
							}
						}
					}

					if (!updateValue)
						break;

					// Reached only after a successful manual entry or calibration. The wheel row
					// in WheelConfiguration is rewritten from the changed wheel.
					BaseSettingControl setting = _settingsCreated[SettingsTypeEnum.WheelConfiguration].FindSetting("WheelCalibrationSetting");
					setting.CurrentValue = GetSettingValueAsText("WheelCalibrationSetting", wheel);
					break;

				case "MeasurementDirectionSetting":
					if (selectedItem.SelectedItemId == null)
						break;

					Project.WheelMeasurementDirection = (DirectionEnum)Enum.Parse(typeof(DirectionEnum), selectedItem.SelectedItemId);

					dispSetting = _settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("MeasurementDirectionSetting");
					dispSetting.CurrentValue = Project.WheelMeasurementDirection.ToString();

					Project.CheckAndWriteProjectSettings();

					break;

				case "ReceiverChannelSetting":

					if (selectedItem.SelectedItemId == null)
						break;

					// Only the first receiver in the list is addressed.
					IReceiverInfo receiverInfo = Project.ReceiverList[0];
					// The current channel data is read before the switch. It uses the internal
					// channel setting when that is 0 or 1, and channel 0 for any larger value.
					IChannelData chData = receiverInfo.GetChannelData((byte)(receiverInfo.InternalChannelSetting <= 1 ? receiverInfo.InternalChannelSetting : 0 ));
					byte newInternalChannelSetting = 0;
					
					// "Left" selects channel 0 and "Right" selects 1. Any other id also sends 0.
					switch (selectedItem.SelectedItemId)
					{
						case "Left":
							newInternalChannelSetting = 0;
							break;

						case "Right":
							newInternalChannelSetting = 1;
							break;
					}

					// The same channel number goes both to the ADC measurement setting and to the
					// trigger shooting channel, each waiting for the answer. A version request
					// follows. Then the channel data read before the switch is set again at index
					// 0.
					ReceiverManager.PerformCommandWithParameters(receiverInfo, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL,
						new uint[] { newInternalChannelSetting }, AnswerWaitModeEnum.Wait);

					ReceiverManager.PerformCommandWithParameters(receiverInfo, CommandGroupEnum.TRIG_SETTINGS, CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL,
						new uint[] { newInternalChannelSetting }, AnswerWaitModeEnum.Wait);

					ReceiverManager.PerformCommand(receiverInfo, CommandEnum.GetVersion);

					// Worth trying to get the channel data right away when changing the antenna channel side
					receiverInfo.SetChannelInfo(new[] { chData }, 0);

					// The row is rewritten only if the ReceiverSettings container holds it. After
					// that the receiver is asked for a new pulse structure.
					setting = _settingsCreated[SettingsTypeEnum.ReceiverSettings].FindSetting("ReceiverChannelSetting");
					if (setting != null)
					{
						setting.CurrentValue = GetSettingValueAsText("ReceiverChannelSetting");
					}

					// Best case the GPR picture is re initialized
					ReceiverManager.TriggerPulseNewStructure(receiverInfo, true);
					break;

				case "ReceiverAutostackSetting":
					IReceiverInfo receiver = Project.ReceiverList[0];
					// Only the exact text "ON" enables autostacking (1). Every other id, including
					// null, sends 0 to the first receiver.
					uint autostackSetting = selectedItem.SelectedItemId == "ON" ? 1u : 0u;
					ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS,
						new[] { autostackSetting }, AnswerWaitModeEnum.Wait);
					break;

				case "WheelOneDirectionalSetting":
					if (selectedItem.SelectedItemId == null)
						break;

					wheel = (WheelInfo)eventArgs.HandledObject;
					// Ids other than OneWay and TwoWay leave the wheel unchanged, but the row is
					// still rewritten when it exists.
					switch (selectedItem.SelectedItemId)
					{
						case "OneWay":
							wheel.OneDirectionalWheel = true;
							break;

						case "TwoWay":
							wheel.OneDirectionalWheel = false;
							break;

					}

					BaseSettingControl dispItem = _settingsCreated[SettingsTypeEnum.WheelConfiguration].FindSetting("WheelOneDirectionalSetting");
					if (dispItem == null)
						break;

					dispItem.CurrentValue = GetSettingValueAsText("WheelOneDirectionalSetting", wheel);
					break;

				case "WheelTriggerResolutionSetting":
					if (selectedItem.SelectedItemId == null)
						break;

					// The parsed mode is stored on the project, shown in the acquire row and then
					// written with the project settings.
					Project.WheelTriggerResolutionMode = (WheelTriggerResolutionModes)Enum.Parse(typeof(WheelTriggerResolutionModes),
						selectedItem.SelectedItemId);

					dispSetting = _settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("WheelTriggerResolutionSetting");

					dispSetting.CurrentValue = Project.WheelTriggerResolutionMode.ToString();

					Project.CheckAndWriteProjectSettings();
					break;

				case "ProjectTSFormat":
					if (selectedItem.SelectedItemId == null)
					{
						break;
					}

					TotalStationOutputFormatEnum outputFormat;
					// A valid format name is stored both on the project and in user settings as
					// its name. An invalid name leaves both unchanged, and the row is rewritten
					// from the current value in either case.
					if (Enum.TryParse<TotalStationOutputFormatEnum>(selectedItem.SelectedItemId, out outputFormat))
					{
						Project.TotalStationOutputFormat = outputFormat;
						Settings.Default.TotalStationFormat = outputFormat.ToString();
						Settings.Default.Save();
					}

					dispSetting = _settingsCreated[SettingsTypeEnum.PositioningSettings].FindSetting("ProjectTSFormat");
					if (dispSetting != null)
					{
						dispSetting.CurrentValue = GetSettingValueAsText("ProjectTSFormat");
					}

					break;
			}

			// Shared final step: if the target container exists, the row whose identifier matches
			// the selection is rewritten from the handled object. FindSetting must find that row
			// there.
			if (_settingsCreated.ContainsKey(reloadSettings))
			{
				_settingsCreated[reloadSettings].FindSetting(selectedItem.SettingIdentifier).CurrentValue = GetSettingValueAsText(selectedItem.SettingIdentifier, eventArgs.HandledObject);
			}

			SettingControlLocationRequest();
		}

		/// <summary>
		/// Stores the advanced-communication flag in the shared field before the communication
		/// settings are shown with it. This keeps later code in step with the checkbox.
		/// </summary>
		private static void ShowAdvancedCommunicationSettingsChanged(object sender, BaseSettingControl.NewValueEventArgs<bool> newValueEventArgs)
		{
			_showAdvancedCommunicationSettings = newValueEventArgs.NewValue;
			ShowSettingsForCommunicationSettings(_showAdvancedCommunicationSettings, true);
		}

		/// <summary>
		/// Walks up from the given control to the first SettingContainerListControl. It suspends
		/// painting on that control and on its direct parent, then stops. Nothing is suspended if
		/// no such ancestor exists.
		/// </summary>
		private static void SuspendPainting(object sender)
		{
			System.Windows.Forms.Control control = (System.Windows.Forms.Control)sender;

			while (control != null)
			{
				if (control is SettingContainerListControl)
				{
					QuadaLor.Core.Win32.SuspendPainting(control.Handle);

					control = control.Parent;
					if (control != null)
					{
						QuadaLor.Core.Win32.SuspendPainting(control.Handle);
					}
					break;
				}
				control = control.Parent;
			}
		}

		private static void TotalStationListener(IPosData data)
		{
		}

		/// <summary>
		/// Keeps the display and the connections in step with project property changes, which are
		/// named by property string.
		/// </summary>
		private static void Project_PropertyChangedEvent(string obj)
		{
			switch (obj)
			{
				case "TotalStationOutputFormat":
					{
						// global:: resolves ReceiverManager from the global namespace rather than
						// any nearer symbol of that name. The new output format is passed on to
						// the total station manager.
						global::ReceiverManager.TotalStationManager.TotalStationOutputFormat = Project.TotalStationOutputFormat;
					}
					break;

				case "ChannelConfiguration":
					// A channel configuration change refreshes the channel and overview rows of
					// ProjectSettings, the channel row of ProjectOverview and the depth row data
					// of AcquireSettings. Each container and row is checked for existence first,
					// so views that were never built are skipped.
					if (_settingsCreated.ContainsKey(SettingsTypeEnum.ProjectSettings))
					{
						BaseSettingControl projectChannel = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("ProjectChannel");
						if (projectChannel != null)
						{
							projectChannel.CurrentValue = GetSettingValueAsText("ProjectChannel");
							projectChannel.Invalidate();
						}

						projectChannel = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("AcquireOverviewSetting");
						if (projectChannel != null)
						{
							projectChannel.CurrentValue = GetSettingValueAsText("AcquireOverviewSetting");
							projectChannel.Invalidate();
						}
					}

					if (_settingsCreated.ContainsKey(SettingsTypeEnum.ProjectOverview))
					{
						BaseSettingControl projectChannel = _settingsCreated[SettingsTypeEnum.ProjectOverview].FindSetting("ProjectChannel");
						if (projectChannel != null)
						{
							projectChannel.CurrentValue = GetSettingValueAsText("ProjectChannel");
							projectChannel.Invalidate();
						}
					}

					if (_settingsCreated.ContainsKey(SettingsTypeEnum.AcquireSettings))
					{
						_settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("ProjectMeasureDepthSetting")?.RefreshData();
                    }
					break;

				// Both a connection method change and a positioning system change restart
				// communication for the current settings.
				case "GpsConnectionMethod":
				case "PositioningSystem":
					StartCommunicationForCurrentSettings();
					break;
			}
		}

		private static void SerialPortSettingsForExternalAppliance_SerialSettingsChanged(object sender, EventArgs e)
		{
			StartCommunicationForCurrentSettings();
		}

		private static void EditSettings_ButtonClicked(object sender, DialogResult e)
		{
			// Rebuilds the project settings container from scratch (Clear) for the current
			// project. The placement callback then shows it with a back button and calls
			// ProjectSettingsClosed when it closes. If no callback is registered, nothing is
			// shown.
			SettingContainerListControl cont = CreateSettings(new SettingsData { Clear = true, Project = Project, SettingType = SettingsTypeEnum.ProjectSettings }, 0);

			SettingContainerListControl overviewSettings = _settingsCreated[SettingsTypeEnum.ProjectOverview];

			_requestControlPlacementCallback?.Invoke(cont, "Project Settings", ControlTypeEnum.SettingsWithBackButton, ProjectSettingsClosed);
		}

		/// <summary>
		/// On close, every row of the ProjectOverview container is rewritten from its identifier,
		/// so edits made in the project settings show in the overview. The ProjectOverview
		/// container must exist.
		/// </summary>
		private static void ProjectSettingsClosed(object obj, CloseWithObjectEventArgs args)
		{
			//Refresh the project selection settings... since they may have changed.

			SettingContainerListControl projectSettings = _settingsCreated[SettingsTypeEnum.ProjectOverview];
			foreach (BaseSettingControl setting in ((SettingContainerListControl)projectSettings).GetAllSettings())
			{
				setting.CurrentValue = GetSettingValueAsText(setting.Identifier);
			}
		}

		private static void SelForm_SelectedEvent(object sender, string e)
		{
			// Forwards the selection form's own close callback to the placement request, with no
			// new control to show.
			SettingControlLocationRequest(null, ((SelectionForm)sender).CallbackWhenClosed);
		}

		private static void OverlayForm_Click(object sender, EventArgs e)
		{
			SettingControlLocationRequest();
		}

		/// <summary>
		/// Opens the edit panel for one surface feature. It first raises the selected event on the
		/// parent group, then walks up to the nearest SettingContainerListControl to host the
		/// panel. If none is found, the host is null.
		/// </summary>
		private static void SurfaceFeatureClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			System.Windows.Forms.Control control = (System.Windows.Forms.Control)sender;

			BaseSettingsContainerControl parentSetting = control.Parent as BaseSettingsContainerControl;

			if (parentSetting != null)
			{
				parentSetting.RaiseSelectedEvent();
			}

			MapObjectDefinition surfaceFeature = (MapObjectDefinition)clickEventArgs.HandledObject;

			System.Windows.Forms.Control whereToDisplay = control.Parent;

			bool found = false;
			while (whereToDisplay != null && !found)
			{
				if (whereToDisplay is SettingContainerListControl)
				{
					found = true;
					break;
				}

				whereToDisplay = whereToDisplay.Parent;
			}

			// The feature panel is built cleared, without errors shown, with Option 1 and at the
			// clicked control's width. The click identifier and the feature travel with it, and
			// SurfaceFeatureClosed is called when it closes.
			SettingDisplayInfo settingInfo = new SettingDisplayInfo(CreateSettings(new SettingsData { Clear = true, SettingObject = surfaceFeature, ShowErrors = false, SettingType = SettingsTypeEnum.SurfaceFeature, Option = 1 }, control.Width),
					  whereToDisplay, $"Surface feature: {surfaceFeature.FeatureCode}", ControlTypeEnum.SettingsWithBackButton);

			settingInfo.SettingClosedCallback = SurfaceFeatureClosed;
			settingInfo.SupressDialogResult = true;
			settingInfo.Identifier = clickEventArgs.Identifier;
			settingInfo.UserData = surfaceFeature;
			SettingControlLocationRequest(settingInfo);
		}

		/// <summary>
		/// Edits one field of a surface feature. Name and symbol use a modal text form. Type uses a
		/// selection form whose result arrives in FeatureSettingSelected.
		/// </summary>
		private static void SurfaceFeatureSettingClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			MapObjectDefinition surfaceFeature = (MapObjectDefinition)clickEventArgs.HandledObject;

			string formCaption = null;
			string initialValue = null;

			switch (clickEventArgs.Identifier)
			{
				case "SurfaceFeatureName":
				case "SurfaceFeatureSymbol":
					int maxLength = 0;
					switch (clickEventArgs.Identifier)
					{
						case "SurfaceFeatureName":
							formCaption = "Feature code";
							initialValue = surfaceFeature.FeatureCode;
							break;
						case "SurfaceFeatureSymbol":
							formCaption = "Symbol";
							maxLength = 1;
							initialValue = surfaceFeature.Symbol.ToString();
							break;
					}

					// The symbol input is limited to one character, while the name passes 0 as
					// MaxLength. The form is placed through SettingControlLocationRequest, then
					// shown modally. SettingControlLocationRequest is called again after it
					// closes, whatever the result.
					TextInputForm textEntryForm = new TextInputForm(formCaption) { TextEntered = initialValue, MaxLength = maxLength, StartPosition = FormStartPosition.CenterScreen };

					System.Windows.Forms.Control hostControl = GetParentForCurrentSettings((System.Windows.Forms.Control)sender);
					SettingControlLocationRequest(new SettingDisplayInfo(textEntryForm, hostControl, null, ControlTypeEnum.InputForm) { SupressDialogResult = true });

					if (textEntryForm.ShowDialog() == DialogResult.OK)
					{
						switch (clickEventArgs.Identifier)
						{
							case "SurfaceFeatureName":
								surfaceFeature.FeatureCode = textEntryForm.TextEntered;
								break;
							case "SurfaceFeatureSymbol":
								// An empty entry for the symbol keeps the current symbol, because
								// there is no first character to read.
								if (!string.IsNullOrEmpty(textEntryForm.TextEntered))
									surfaceFeature.Symbol = textEntryForm.TextEntered[0];
								break;
						}

						// The symbol shows the symbol kept, also after an empty entry.
						((BaseSettingControl)sender).CurrentValue = clickEventArgs.Identifier == "SurfaceFeatureSymbol" ? surfaceFeature.Symbol.ToString() : textEntryForm.TextEntered;
					}

					SettingControlLocationRequest();
					break;

				case "SurfaceFeatureType":
					// Each option is a pair of enum name, which becomes SelectedItemId, and
					// display text. Only Point and Line are offered.
					List<string[]> options = new List<string[]>();
					options.Add(new[] { MapObjectTypeEnum.Point.ToString(), QuadaLor.Language.Resources.Point_Text });
					options.Add(new[] { MapObjectTypeEnum.Line.ToString(), QuadaLor.Language.Resources.Line_Text });
					initialValue = surfaceFeature.MapObjectType.ToString();

					SelectionForm selForm = new SelectionForm(clickEventArgs.Identifier) { StartPosition = FormStartPosition.CenterScreen, HandledObject = clickEventArgs.HandledObject };
					selForm.AddOptions(options);
					selForm.SelectedItemIdentity = null;

					System.Windows.Forms.Control parentControl = GetParentForCurrentSettings((System.Windows.Forms.Control)sender);
					SettingControlLocationRequest(new SettingDisplayInfo(selForm, parentControl, null, ControlTypeEnum.InputForm) { SettingClosedCallback = FeatureSettingSelected });
					break;

			}
		}

		/// <summary>
		/// Applies a surface feature type chosen in the selection form. The settings for the
		/// feature are shown again only when the type actually changed. The matching row in the
		/// SurfaceFeature container then gets a new Caption rather than a new CurrentValue.
		/// </summary>
		private static void FeatureSettingSelected(object arg1, CloseWithObjectEventArgs eventArgs)
		{
			if (eventArgs.Result != DialogResult.OK)
				return;

			SelectionInfo selectedItem = eventArgs.SelectionInfo;
			SettingsTypeEnum reloadSettings = SettingsTypeEnum.SurfaceFeature;
			MapObjectDefinition surfaceFeature = (MapObjectDefinition)eventArgs.HandledObject;

			switch (selectedItem.SettingIdentifier)
			{
				case "SurfaceFeatureType":
					MapObjectTypeEnum newType = (MapObjectTypeEnum)Enum.Parse(typeof(MapObjectTypeEnum), selectedItem.SelectedItemId);
					if (surfaceFeature.MapObjectType != newType)
					{
						surfaceFeature.MapObjectType = newType;
						ShowSettingsForSurfaceFeature(surfaceFeature, false);
					}
					break;
			}

			if (_settingsCreated.ContainsKey(reloadSettings))
			{
				_settingsCreated[reloadSettings].FindSetting(selectedItem.SettingIdentifier).Caption = GetSettingValueAsText(selectedItem.SettingIdentifier, eventArgs.HandledObject);
			}

			SettingControlLocationRequest();
		}

		/// <summary>
		/// Runs when a feature panel closes. Without SelectionInfo nothing is updated. Otherwise
		/// the feature's group in SurfaceFeatures takes the feature's color, and its row caption
		/// and data are refreshed, each only when found.
		/// </summary>
		private static void SurfaceFeatureClosed(object handledObject, CloseWithObjectEventArgs args)
		{
			if (args.SelectionInfo == null)
				return;

			MapObjectDefinition surfaceFeature = (MapObjectDefinition)args.HandledObject;
			if (surfaceFeature != null)
			{
				BaseSettingsContainerControl featureGroup = _settingsCreated[SettingsTypeEnum.SurfaceFeatures].FindSettingGroup(args.SelectionInfo.SettingIdentifier);
				if (featureGroup != null)
				{
					featureGroup.IndicatorColor = surfaceFeature.ObjectColor;
					featureGroup.Invalidate();
				}

				BaseSettingControl baseSettingControl = _settingsCreated[SettingsTypeEnum.SurfaceFeatures].FindSetting(args.SelectionInfo.SettingIdentifier);
				if (baseSettingControl == null)
					return;

				baseSettingControl.Caption = GetSettingValueAsText("SurfaceFeatureOverview", surfaceFeature);

				baseSettingControl.RefreshData();
			}
		}

		#endregion Methods & Functions
	}
}
