/*
 * Handles the events raised by setting controls, the receiver manager and the setting panels, and
 * carries each change into the project, the connected receivers, the serial-port settings held by
 * CoreService and the saved user settings. A click handler builds a panel with CreateSettings and
 * passes it to _requestControlPlacementCallback along with a close handler. When the result is OK,
 * that close handler refreshes the matching overview entry in the ProjectSettings panel and saves
 * values to Settings.Default. All handlers share the _settingsCreated dictionary, keyed by
 * SettingsTypeEnum, and find individual controls in it by identifier string.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Properties;
using Talon.ViewModels;
using CommonControls;
using Resources = QuadaLor.Language.Resources;

namespace Talon
{
	public static partial class SettingsControlManager
	{
	    /// <summary>
	    /// Keeps a PropertyChanged subscription on a receiver only while the list holds exactly
	    /// one. An empty list detaches the receiver attached earlier, and a single entry is
	    /// attached if none is attached yet. With two or more receivers nothing changes, so an
	    /// earlier subscription stays in place.
	    /// </summary>
	    private static void ReceiverManager_ReceiverListChangedEvent(object sender, System.Collections.Generic.IList<IReceiverInfo> e)
	    {
		    if (ReceiverManager.ReceiverList.Count == 0 && _receiverEventAttachedTo != null)
		    {
			    _receiverEventAttachedTo.PropertyChanged -= ReceiverEventAttachedTo_PropertyChanged;
			    // Clearing the field lets the single-receiver check below attach again on a later
			    // list change.
			    _receiverEventAttachedTo = null;
		    }

		    if (ReceiverManager.ReceiverList.Count == 1 && _receiverEventAttachedTo == null)
		    {
			    _receiverEventAttachedTo = ReceiverManager.ReceiverList[0];
			    _receiverEventAttachedTo.PropertyChanged += ReceiverEventAttachedTo_PropertyChanged;
		    }
	    }

	    /// <summary>
	    /// Only AutoStacks and Stacks changes trigger an update, and every other property name is
	    /// ignored. Each panel is looked up only after checking that it is in _settingsCreated, so
	    /// panels that were never created are skipped.
	    /// </summary>
	    private static void ReceiverEventAttachedTo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	    {
		    bool shouldUpdate = false;
		    if (e.PropertyName == nameof(IReceiverInfo.AutoStacks) ||
		        e.PropertyName == nameof(IReceiverInfo.Stacks))
		    {
			    shouldUpdate = true;
		    }

		    if (shouldUpdate)
		    {
			    BaseSettingControl settingControl = null;

			    if (_settingsCreated.ContainsKey(SettingsTypeEnum.ReceiverSettings))
			    {
				    settingControl = _settingsCreated[SettingsTypeEnum.ReceiverSettings]
					    .FindSetting("ReceiverAutostackSetting");
				    if (settingControl != null)
				    {
					    // The autostack entry gets new text from GetSettingValueAsText, while the
					    // stacks entry below reloads through RefreshData.
					    settingControl.CurrentValue = GetSettingValueAsText("ReceiverAutostackSetting");
				    }

				    settingControl = _settingsCreated[SettingsTypeEnum.ReceiverSettings]
					    .FindSetting("ReceiverStacksSetting");
				    if (settingControl != null)
				    {
					    settingControl.RefreshData();
				    }
			    }

			    // The project overview entry that summarises the receiver configuration is updated
			    // from the same change.
			    if (_settingsCreated.ContainsKey(SettingsTypeEnum.ProjectSettings))
			    {
				    settingControl = _settingsCreated[SettingsTypeEnum.ProjectSettings]
					    .FindSetting("ReceiverConfigSetting");
				    if (settingControl != null)
				    {
					    settingControl.CurrentValue = GetSettingValueAsText("ReceiverConfigSetting");
				    }
			    }
		    }
	    }
	    
		/// <summary>
		/// Dispatches numeric setting changes by identifier. The receiver cases send the value to
		/// the first receiver only. The channel cases refresh a position control and then the
		/// channel settings, and the time interval case updates the TimeInfo hint. An identifier
		/// that matches no case does nothing.
		/// </summary>
		private static void NumericValue_ValueChanged(object sender, BaseSettingControl.NewValueEventArgs<double> e)
		{
			BaseSettingControl bs;
			switch (e.Identifier)
			{
				case "ReceiverStacksSetting":
					// The cast from double to uint drops the fraction, so 3.7 becomes 3.
					var newValue = (uint)e.NewValue;
						// When the project has no receivers, no command is sent.
						if (Project.ReceiverList.Count > 0)
						{
							var receiver = Project.ReceiverList[0];
							
							// The receiver works with the new count as soon as it is set; the call
							// waits for the answer.
							ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS,
								new []{ newValue }, AnswerWaitModeEnum.Wait);
						}

					return;
				case "ReceiverRunsSetting":
						if (Project.ReceiverList.Count > 0)
						{
							var receiver = Project.ReceiverList[0];

							var result = ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS,
								new[] {(uint)e.NewValue}, AnswerWaitModeEnum.Wait);
							// Only the runs case passes the command result back through e.result.
							// The stacks case discards its result.
							e.result = result;
						}

					return;
				// The ChannelConfiguration panel is indexed directly, so it must already be in
				// _settingsCreated. The centre position control is refreshed if the panel has one,
				// and otherwise the custom position control is refreshed.
				case "ChannelCount":
					bs = _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelPositionCentre");					
					if (bs != null)
					{
						bs.RefreshData();
					}
					else
					{
						bs = _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelCustomPosition");						
						bs?.RefreshData();
					}

					// HandledObject must be a ChannelConfigListViewModel, or the cast throws.
					RefreshChannelSettings((ChannelConfigListViewModel) e.HandledObject);
					return;
				case "ChannelArraySeparation":
					bs = _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelPositionCentre");
					if (bs != null)
					{
						bs.RefreshData();
					}
					else
					{
						bs = _settingsCreated[SettingsTypeEnum.ChannelConfiguration].FindSetting("ChannelCustomPosition");
						bs?.RefreshData();
					}

					RefreshChannelSettings((ChannelConfigListViewModel) e.HandledObject);
					return;
				// The TimeInfo text is recomputed from the project by GetTimeHint. The
				// AcquireSettings panel must already exist.
				case "TimeIntervalSetting":
					bs = _settingsCreated[SettingsTypeEnum.AcquireSettings].FindSetting("TimeInfo");
					if (bs != null)
					{
						bs.CurrentValue = GetTimeHint(Project);
					}

					break;
			}
		}

		/// <summary>
		/// Only the fact that the state changed is used; the new state value is ignored.
		/// </summary>
		private static void ReceiverManager_ScanningStateChangedEvent(object sender, StateForScanningEnum e)
		{
			UpdateOneReceiverModeSettings();
		}

		private static void ChannelGroup_LeftOrRightClicked(String arg1, BaseSettingsContainerControl.LeftRightEnum arg2)
		{
			
		}

		/// <summary>
		/// handledObject must be a MapObjectDefinition, and the colour is written directly onto it.
		/// </summary>
		private static void ColorcHanged(object handledObject, Color color)
		{
			((MapObjectDefinition)handledObject).ObjectColor = color;
		}

		/// <summary>
		/// Builds a fresh acquisition panel (Clear = true) and shows it with a back button, with
		/// AcquireSettingsClosed as its close handler. If no placement callback is set, the panel
		/// is created but never shown.
		/// </summary>
		private static void AcquireOverviewClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			SettingContainerListControl cont = CreateSettings(new SettingsData { SettingType = SettingsTypeEnum.AcquireSettings,
				Project = Project, Clear = true, SettingObject = null }, 0, _requestControlPlacementCallback, null);

			_requestControlPlacementCallback?.Invoke(cont, Resources.DataAcquisition_Text, ControlTypeEnum.SettingsWithBackButton,
				AcquireSettingsClosed);
		}

		/// <summary>
		/// Only an OK result applies changes. Any other result leaves the overview, project,
		/// receivers and saved settings untouched.
		/// </summary>
		private static void AcquireSettingsClosed(object sender, CloseWithObjectEventArgs e)
		{
			if (e.Result == DialogResult.OK)
			{

				_settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("AcquireOverviewSetting")
					.CurrentValue = GetSettingValueAsText("AcquireOverviewSetting");
				Project.CheckAndWriteProjectSettings();
				// Receivers are updated only when the project has a directory.
				if (Project.ProjectDirectory != null)
				{
					if (Project.ReceiverList.Count > 0)
					{
						// Only the first receiver's SamplesToUse is compared. If it differs, every
						// receiver gets the new scan size, which it applies at once.
						if (Project.ReceiverList[0].SamplesToUse != Project.Samples)
						{
							foreach (var receiver in Project.ReceiverList)
							{
								ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, new uint[]{Project.Samples}, AnswerWaitModeEnum.Wait);
							}
						}
					}
				}

			    // Both trigger values are kept as defaults and saved together in one Save call.
			    Settings.Default.LastSetTriggerTimeInterval = Project.TriggerIntervalTime;
			    Settings.Default.LastSetWheelTriggerDistance = Project.TriggerDistanceInMetersForWheel;
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// Builds a list of [id, display text] pairs and the current id for a selection-type
		/// setting, then shows a SelectionForm whose result arrives in
		/// CommunicationSettingSelected. The two connection entries open a sub-panel instead. No
		/// form is shown while valueList stays null, which happens for an unknown identifier, when
		/// no COM port exists, and in the sub-panel case.
		/// </summary>
		private static void CommunicationSettingsClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			List<String[]> valueList = null;
			String currentValue = null;

			switch (clickEventArgs.Identifier)
			{
				case "CommunicationMethodSetting":
					valueList = new List<String[]> {new[]{ GpsConnectionMethodEnum.MasterReceiver.ToString(), Resources.ThroughMasterReceiver_Text}, new[] {GpsConnectionMethodEnum.PcSerialPort.ToString(), Resources.ThroughPcComPort_Text}};
					currentValue = Project.GpsConnectionMethod.ToString();
					break;
			case "CommunicationParitySetting":
					// Each parity value's name serves as both its id and its display text.
					valueList = Enum.GetValues(typeof(Parity)).Cast<Parity>().Select(o => new[] {  o.ToString(), o.ToString()}).ToList();
					currentValue = CoreService.SerialPortSettingsForExternalAppliance.Parity.ToString();
					break;
			
			case "CommunicationComPortSetting":
					string[] ports = SerialPort.GetPortNames();
					// With no serial ports present, only an information message is shown.
					if (ports.Length == 0)
					{
						MessageBox.Show(Resources.M_NoComPortDetected_Text, Resources.ComPort_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						valueList = ports.Select(o => new[] { o, o}).ToList();
						currentValue = CoreService.SerialPortSettingsForExternalAppliance.ComPortName;
					}
					break;
			
			case "CommunicationStopBitSetting":
					// Only One and Two stop bits are offered, and their display text comes from
					// the StopBitsName lookup.
					valueList = new SerialPortSettings.StopBitsEnum[] {SerialPortSettings.StopBitsEnum.One, SerialPortSettings.StopBitsEnum.Two}.Select(o => new []{o.ToString(), global::ReceiverManager.SerialPortCommunication.StopBitsName[o]}).ToList();
					currentValue = CoreService.SerialPortSettingsForExternalAppliance.StopBits.ToString();
					break;
				case "TotalStationConnectionSettings":
				case "GpsConnectionTypeChannel":
					// The clicked identifier becomes the SettingObject, which makes it the only
					// input that differs between the two connection panels. The close handler is
					// then chosen from the same identifier.
					SettingContainerListControl control= CreateSettings(new SettingsData { SettingType = SettingsTypeEnum.CommunicationConfiguration,
						Project = null, Clear = true, SettingObject = clickEventArgs.Identifier }, 0, _requestControlPlacementCallback, null);
					if (_requestControlPlacementCallback != null)
					{
						if (clickEventArgs.Identifier == "TotalStationConnectionSettings")
						{
							_requestControlPlacementCallback(control, Resources.TotalStation_Text,ControlTypeEnum.SettingsWithBackButton, CommunicationSettingsForTotalStationClosed);
						}
						else
						{
							_requestControlPlacementCallback(control, "GPS", ControlTypeEnum.SettingsWithBackButton, CommunicationSettingsForGpsClosed);
						}
					}
					break;

				case "ProjectCommunicationBaudRateSetting":
					valueList = Constants.BaudRates.Select(o => new[] {o.ToString(), o.ToString()}).ToList();
					currentValue = CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString();
					break;
				case "CommunicationDataBitsSetting":
					// The data-bit choices are fixed at 5 to 8.
					valueList = new int[]{5, 6, 7, 8}.Select(o => new[] {o.ToString(), o.ToString()}).ToList();
					currentValue = CoreService.SerialPortSettingsForExternalAppliance.DataBits.ToString();
					break;
			}

			if (valueList != null)
			{
				SelectionForm selectionForm = new SelectionForm(clickEventArgs.Identifier)
					{StartPosition = FormStartPosition.CenterParent};
				selectionForm.AddOptions(valueList);
				// Preselects the entry whose id equals the current value.
				selectionForm.SelectedItemIdentity = currentValue;

				Control referenceControl = GetParentForCurrentSettings(sender as Control, true);
				SettingControlLocationRequest(new SettingDisplayInfo(selectionForm, referenceControl, null,controlType: ControlTypeEnum.InputForm) {SettingClosedCallback = CommunicationSettingSelected});
			}
		}

		/// <summary>
		/// When the result is OK, applies the chosen id to the project or to CoreService's port
		/// settings. It then refreshes that setting's control in the CommunicationConfiguration
		/// panel and calls SettingControlLocationRequest with no arguments. The refresh runs even
		/// for an identifier that matched no case.
		/// </summary>
		private static void CommunicationSettingSelected(object arg1, CloseWithObjectEventArgs eventArgs)
		{
			if (eventArgs.Result == DialogResult.OK)
			{
				var selectionInfo = eventArgs.SelectionInfo;
				switch (selectionInfo.SettingIdentifier)
				{
					case "CommunicationMethodSetting":
						{
							// Enum.Parse throws if the id is not a member name. Here the ids come
							// from the member ToString values built in
							// CommunicationSettingsClicked.
							var newGpsConnectionMethod = (GpsConnectionMethodEnum) Enum.Parse(typeof(GpsConnectionMethodEnum), selectionInfo.SelectedItemId);
							if (Project.GpsConnectionMethod != newGpsConnectionMethod)
							{
								Project.GpsConnectionMethod = newGpsConnectionMethod;
								// Switching to the master receiver resets the external port name
								// to "COM1".
								if (Project.GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver)
								{
									CoreService.SerialPortSettingsForExternalAppliance.ComPortName = "COM1";
								}

                                // Rebuilds the communication settings display after a method
                                // change, keeping the current advanced-settings flag.
                                ShowSettingsForCommunicationSettings(_showAdvancedCommunicationSettings,true);
							}
						}
						break;
                        
				case "ProjectCommunicationBaudRateSetting":
						// The baud rate id is the rate's own string, so "9600" converts to 9600.
						CoreService.SerialPortSettingsForExternalAppliance.BaudRate = Convert.ToInt32(selectionInfo.SelectedItemId);
						break;
					case "CommunicationComPortSetting":
						CoreService.SerialPortSettingsForExternalAppliance.ComPortName = selectionInfo.SelectedItemId;
						break;
					case "CommunicationStopBitSetting":
						CoreService.SerialPortSettingsForExternalAppliance.StopBits = (SerialPortSettings.StopBitsEnum) Enum.Parse(typeof(SerialPortSettings.StopBitsEnum), selectionInfo.SelectedItemId);
						break;
					case "CommunicationParitySetting":
						CoreService.SerialPortSettingsForExternalAppliance.Parity = (SerialPortSettings.ParityEnum) Enum.Parse(typeof(SerialPortSettings.ParityEnum), selectionInfo.SelectedItemId);
						break;
					case "CommunicationDataBitsSetting":
						CoreService.SerialPortSettingsForExternalAppliance.DataBits = Convert.ToInt32(selectionInfo.SelectedItemId);
						break;
				}
				BaseSettingControl bs = _settingsCreated[SettingsTypeEnum.CommunicationConfiguration].FindSetting(selectionInfo.SettingIdentifier);
				bs.CurrentValue = GetSettingValueAsText(selectionInfo.SettingIdentifier);
				bs.Refresh();
				SettingControlLocationRequest();
			}
		}

		/// <summary>
		/// When the result is OK, updates the total station entry, reloads the serial data viewer
		/// and saves the port settings as one string.
		/// </summary>
		private static void CommunicationSettingsForTotalStationClosed(object sender, CloseWithObjectEventArgs e)
		{
			if (e.Result == DialogResult.OK)
			{
				SettingContainerListControl settingsCont = _settingsCreated[SettingsTypeEnum.PositioningSettings];
				settingsCont.FindSetting("TotalStationConnectionSettings").CurrentValue=GetSettingValueAsText("TotalStationConnectionSettings");
				
				settingsCont.FindSetting("CommunicationSerialPortDataViewer").LoadData(_serialDataViewer);
				
				Settings.Default.SerialPortSetting = CoreService.SerialPortSettingsForExternalAppliance.SettingsAsString;
				Settings.Default.Save();
			}
			// The listener is removed for every result, cancel included.
			global::ReceiverManager.TotalStationManager.TotalStationDataReceivedEvent -= TotalStationListener;
		}

		/// <summary>
		/// Applies the same steps as the total station handler, but for the GPS entry and the GPS
		/// listener.
		/// </summary>
		private static void CommunicationSettingsForGpsClosed(object sender, CloseWithObjectEventArgs e)
		{
			if (e.Result == DialogResult.OK)
			{
				SettingContainerListControl settingsCont = _settingsCreated[SettingsTypeEnum.PositioningSettings];
				settingsCont.FindSetting("GpsConnectionTypeChannel").CurrentValue=GetSettingValueAsText("GpsConnectionTypeChannel");
				
				settingsCont.FindSetting("CommunicationSerialPortDataViewer").LoadData(_serialDataViewer);
				
				Settings.Default.SerialPortSetting = CoreService.SerialPortSettingsForExternalAppliance.SettingsAsString;
				Settings.Default.Save();
			}
			global::ReceiverManager.GpsManager.GpsDataReceivedEvent -= GpsListener;
		}

		private static void GpsListener(IPosData data)
		{
		}

		/// <summary>
		/// Edits a name in a modal text form. Only the project, wheel and channel name identifiers
		/// set a title; any other identifier returns without showing anything.
		/// </summary>
		private static void NameClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			string title = null;
			string valueText = null;
			switch (clickEventArgs.Identifier)
			{
				case "ProjectName":
					title = Resources.ProjectName_Text;
					valueText = Project.Name;
					break;
				case "WheelName":
					title = Resources.WheelName_Text;
					valueText = ((WheelInfo) clickEventArgs.HandledObject).Name;
					break;
				case "ChannelName":
					title = Resources.ChannelName_Text;
					valueText = ((ChannelConfigListViewModel) clickEventArgs.HandledObject).Name;
					break;
			}

			if (!string.IsNullOrEmpty(title))
			{
				var nameEditor = new TextInputForm(title) {TextEntered = valueText, StartPosition = FormStartPosition.CenterParent};
				Control referenceControl = GetParentForCurrentSettings(sender as Control, true);
				SettingControlLocationRequest(new SettingDisplayInfo(nameEditor, referenceControl, null, ControlTypeEnum.InputForm));
				// ShowDialog blocks until the form is closed.
				DialogResult result = nameEditor.ShowDialog();
				if (result == DialogResult.OK)
				{
					switch (clickEventArgs.Identifier)
					{
						case "ProjectName":
							// An empty project name is rejected with a message, and the old name
							// stays.
							if (nameEditor.TextEntered == null || nameEditor.TextEntered.Length == 0)
							{
								MessageBox.Show("Name cannot be empty!", "Project name",MessageBoxButtons.OK, MessageBoxIcon.Error );
							}
							else
							{
								Project.Name = nameEditor.TextEntered;
							}

							break;
						// Wheel and channel names accept empty text.
						case "WheelName":
							((WheelInfo) clickEventArgs.HandledObject).Name = nameEditor.TextEntered;
							break;
						case "ChannelName":
							((ChannelConfigListViewModel) clickEventArgs.HandledObject).Name = nameEditor.TextEntered;
							break;
					}

					((BaseSettingControl) sender).CurrentValue = string.IsNullOrEmpty(nameEditor.TextEntered) ? "<Empty>" : nameEditor.TextEntered;
				}
				// Runs whether or not the dialog returned OK.
				SettingControlLocationRequest();
			}
		}

		/// <summary>
		/// Works like the acquisition overview, but also passes a confirmation callback that
		/// updates the overview entry while the panel is open.
		/// </summary>
		private static void PositioningOverviewClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			SettingContainerListControl cont = CreateSettings(new SettingsData { SettingType = SettingsTypeEnum.PositioningSettings,
				Project = Project, Clear = true, SettingObject = null }, 0, _requestControlPlacementCallback,
				PositioningSettingsConfirmedForProject);

			_requestControlPlacementCallback?.Invoke(cont, "Positioning", ControlTypeEnum.SettingsWithBackButton, PositionSettingsClosed);
		}

		/// <summary>
		/// When the result is OK, stores the positioning system and the GPS connection method as
		/// integers in the saved defaults.
		/// </summary>
		private static void PositionSettingsClosed(object sender, CloseWithObjectEventArgs e)
		{
			if (e.Result == DialogResult.OK)
			{
				_settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("PositionOverviewSetting")
					.CurrentValue = GetSettingValueAsText("PositionOverviewSetting");
				Project.CheckAndWriteProjectSettings();

				Settings.Default.LastSetPositioningSystem = ((int)Project.PositioningSystem);
                Settings.Default.GpsConnectionMethod = ((int)Project.GpsConnectionMethod);
				Settings.Default.Save();
			}
		}

		/// <summary>
		/// The lookup is null-checked here, unlike the close handlers, which index the control
		/// directly.
		/// </summary>
		private static void PositioningSettingsConfirmedForProject(object sender, DialogResult result)
		{
			if (result == DialogResult.OK)
			{
				var bs = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("PositionOverviewSetting");
				if (bs != null)
				{
					bs.CurrentValue = GetSettingValueAsText("PositionOverviewSetting");
				}
			}
		}

		private static void ReceiverConfigClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
		{
			// Unlike the other overview clicks, no callbacks are passed to CreateSettings. The
			// panel is shown only if one was returned.
			var control = CreateSettings(new SettingsData { SettingType = SettingsTypeEnum.ReceiverSettings,
				Project = Project, Clear = true, SettingObject = null }, 0, null, null);
			if (control != null)
			{
				_requestControlPlacementCallback?.Invoke(control, Resources.ReceiverConfig_Text, ControlTypeEnum.SettingsWithBackButton, ReceiverSettingsClosed);
			}
		}
		/// <summary>
		/// When the result is OK, the receiver configuration overview text is refreshed.
		/// </summary>
		private static void ReceiverSettingsClosed(object sender, CloseWithObjectEventArgs e)
		{
			if (e.Result == DialogResult.OK)
			{
				_settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("ReceiverConfigSetting")
					.CurrentValue = GetSettingValueAsText("ReceiverConfigSetting");
			}
		}

		/// <summary>
		/// Walks up from the sender to the nearest SettingContainerListControl, then resumes
		/// painting on that control and on its direct parent. If no such ancestor exists, nothing
		/// happens.
		/// </summary>
		private static void ResumePainting(object sender)
		{
			var control = sender as Control;
			while (control != null && control is SettingContainerListControl == false)
			{
				control = control.Parent;
			}

			if (control != null)
			{
				Win32.ResumePainting(control.Handle);
				control = control.Parent;
				if (control != null)
				{
					Win32.ResumePainting(control.Handle);
				}
			}
		}

	}
}
