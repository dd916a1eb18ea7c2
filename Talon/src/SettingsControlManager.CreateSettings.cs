/*
 * Builds, or reuses from a per-type cache, the list control that shows one page of settings, such
 * as channel configuration, project overview, acquisition, communication, positioning, receiver,
 * wheel or surface-feature settings. CreateSettings first brings the shared static state up to
 * date: the current Project and its property-change subscription, the unit system, and whether
 * project settings are for a new project. It then looks up or creates the container in
 * _settingsCreated and fills it with setting groups chosen by the setting type. After that it
 * adds, updates or removes an error group and returns the container. Most branches check for their
 * group first, so a cached container is filled only once unless a caller asks for it to be
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using Talon.Controls;
using Talon.ViewModels;
using System.Management;
using DevExpress.Images;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DryIoc;
using QuadaLor.Ethernet;
using Microsoft.Win32;
using WindowsFirewallHelper;
using Application = System.Windows.Forms.Application;

namespace Talon
{
	public static partial class SettingsControlManager
	{
		/// <summary>
		/// Returns the cached or newly built container for settingsData.SettingType, or null for
		/// receiver settings when no receiver is connected. settingsData may be changed: NewProject
		/// is rewritten to ProjectSettings, and for channel and wheel configuration SettingObject
		/// is replaced by the object the controls edit. width is used only when a new container is
		/// created, and the placement callback is stored only when it is not null.
		/// </summary>
		public static Controls.SettingContainerListControl CreateSettings(SettingsData settingsData, int width, Action<Control, string, ControlTypeEnum, Action<object, CloseWithObjectEventArgs>> requestControlPlacementCallback = null, EventHandler<DialogResult> settingsConfirmed = null)
		{
			// If we have a project coming in, we need to replace the old one
			if (settingsData.Project != null)
			{
				// Only a different project is detached: its change handler is removed, the flag is
				// reset so the new project is subscribed below, and any serial data viewer is
				// cleaned up and dropped. Passing the same project again leaves the subscription
				// as it is.
				if(Project != null && Project != settingsData.Project)
				{
					_serialListenerAttached = false;
					Project.PropertyChangedEvent -= Project_PropertyChangedEvent;
					if (_serialDataViewer != null)
					{
						_serialDataViewer.CleanUp();
						_serialDataViewer = null;
					}
				}
				Project = settingsData.Project;
				// Project was just set from a non-null value, so here the unit system comes from
				// Constants.UnitSystem; the saved metric preference is read only in the branch
				// with no incoming project.
				_unitSystem = Project != null ? Constants.UnitSystem : Properties.Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
				// The flag keeps Project_PropertyChangedEvent from being attached a second time
				// when the same project arrives on repeated calls.
				if(!_serialListenerAttached)
				{
					_serialListenerAttached = true;
					Project.PropertyChangedEvent += Project_PropertyChangedEvent;
				}
			}
			else
			{
				_unitSystem = Properties.Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
			}

			// NewProject is folded into ProjectSettings so both share one cache entry and one
			// switch case, and _settingsAreForNewProject keeps the difference. The flag is static
			// and keeps its value across calls for other setting types, which the acquire and
			// positioning branches read.
			if(settingsData.SettingType == SettingsTypeEnum.ProjectSettings || settingsData.SettingType == SettingsTypeEnum.NewProject)
			{
                _settingsAreForNewProject = settingsData.SettingType == SettingsTypeEnum.NewProject;
				if (_settingsAreForNewProject)
				{
					settingsData.SettingType = SettingsTypeEnum.ProjectSettings;
				}
			}

			// Check for clearing
			if(settingsData.Clear && _settingsCreated.ContainsKey(settingsData.SettingType))
			{
                foreach (BaseSettingControl setting in _settingsCreated[settingsData.SettingType].GetAllSettings())
                {
                    setting.CleanUp();
                }
				_settingsCreated.Remove(settingsData.SettingType);
			}
			SettingContainerListControl container = null;
			if (_settingsCreated.ContainsKey(settingsData.SettingType))
			{
				container = _settingsCreated[settingsData.SettingType];
			}
			else
			{
				// A new container is cached at once, before it is filled. A width of zero or less
				// keeps the control's default width, and a reused container keeps whatever width
				// it already had.
				container = new SettingContainerListControl();
				if(width > 0)
				{
					container.Width = width;
				}
				_settingsCreated.Add(settingsData.SettingType, container);
			}

			// Layout is suspended while groups are added and resumed at the end of the method. The
			// early return in the receiver case resumes it before returning.
			container.SuspendLayout();

			// Groups that set Width use this value so they fit inside the container.
			int widthForGroupContainers = container.WidthForContainerControl;

			if (requestControlPlacementCallback != null)
			{
				// A later call without a callback keeps the callback stored by an earlier call.
				_requestControlPlacementCallback = requestControlPlacementCallback;
			}

			List<BaseSettingsContainerControl> containersToAdd = new List<BaseSettingsContainerControl>();
			// Each case builds BaseSettingsContainerControl groups that hold BaseSettingControl
			// rows. Rows with an editor load a SettingWith control through LoadData, and rows
			// without one show text from GetSettingValueAsText and respond through the click
			// handler they are given.
			switch (settingsData.SettingType)
			{
				case SettingsTypeEnum.ChannelConfiguration:
					{
						// The identifier checked here is the one passed to AddSettings for the
						// name group below, so on a reused container the whole channel page is
						// skipped rather than added twice.
						if (container.FindSettingGroup("ChannelGroup") == null)
						{
							ChannelConfigListViewModel channelConfig = null;
							bool channelConfigCreated = false;
							// An existing ChannelConfigurationForArray is wrapped in a view model
							// and written back into SettingObject, so the caller gets the view
							// model. channelConfigCreated stays false, which hides the receiver
							// type row and makes placement type not clickable.
							if (settingsData.SettingObject != null)
							{
								settingsData.SettingObject = channelConfig = new ChannelConfigListViewModel((ChannelConfigurationForArray) settingsData.SettingObject);
							}
							else
							{
								// With no project, or a project whose current receiver id is 0,
								// the new configuration falls back to receiver id 45.
								ChannelConfigurationForArray newChannelConfig = new ChannelConfigurationForArray()
								{
									ReceiverId = Project == null ? 45u : Project.CurrentReceiverId,
									ArrayPlacementType = ArrayPlacementTypeEnum.EvenlySpaced,
									Name = "Channel config"
								};

								if(newChannelConfig.ReceiverId == 0)
								{
									newChannelConfig.ReceiverId = 45u;
								}

                                // Option 0 selects evenly spaced placement and any other value
                                // selects free placement. This overrides the value set in the
                                // initializer and also decides which position rows are built
                                // further down.
                                ArrayPlacementTypeEnum placementType = settingsData.Option == 0 ? ArrayPlacementTypeEnum.EvenlySpaced : ArrayPlacementTypeEnum.Free;

                                newChannelConfig.ArrayPlacementType = placementType;
								channelConfig = new ChannelConfigListViewModel(newChannelConfig);

                                // The receiver count comes from the project's receiver list when
                                // it has entries and otherwise defaults to 2. Default channel
                                // values are applied only after the count is set.
                                if (Project != null && Project.ReceiverList.Count > 0)
                                {
                                    channelConfig.SetReceiverCount(Project.ReceiverList.Count);
                                }
                                else
                                {
                                    channelConfig.SetReceiverCount(2);
                                }

                                channelConfig.SetDefaultValuesForChannelType();

                                settingsData.SettingObject = channelConfig;
								channelConfigCreated = true;
							}

							BaseSettingsContainerControl channelConfigNameSetting = new BaseSettingsContainerControl(Project)
							{
								Title = QuadaLor.Language.Resources.Channel_Text
							};

							BaseSettingControl channelNameSetting = new BaseSettingControl("ChannelName", QuadaLor.Language.Resources.ChannelName_Text, channelConfig.Name, NameClicked, channelConfig)
							{
								Icon = Properties.Resources.file_icon,
								Name = "ChannelConfigNameMeasureDepth"
							};
							// MaximumIconSize is static, so the size of this file icon becomes the
							// limit for every BaseSettingControl until another page sets it again.
							BaseSettingControl.MaximumIconSize = channelNameSetting.Icon.Size;
							channelConfigNameSetting.AddSetting(channelNameSetting);

							// The name group and the settings group go in under separate
							// identifiers, and only ChannelGroup is checked before building.
							container.AddSettings(channelConfigNameSetting, "ChannelGroup");

							BaseSettingsContainerControl channelConfigParentSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.Settings_Text
							};

							// The receiver type can be picked only while a new configuration is
							// being created.
							if (channelConfigCreated)
							{
                                BaseSettingControl receiverModelSetting = new BaseSettingControl("ReceiverType", QuadaLor.Language.Resources.ReceiverType_Text, GetSettingValueAsText("ReceiverType", channelConfig), SettingClicked, channelConfig)
                                {
                                    Name = "ReceiverType"
                                };
                                channelConfigParentSetting.AddSetting(receiverModelSetting);
                            }

                            // Placement type is clickable only when Option is 0 and the
                            // configuration was just created. Both operands are bool, so &
                            // evaluates both without changing the result. For an existing
                            // configuration the trailing flag is true.
                            BaseSettingControl channelConfigSetting = new BaseSettingControl("ChannelArrayPlacementType", QuadaLor.Language.Resources.ArrayPlacementType_Text, GetSettingValueAsText("ChannelArrayPlacementType", channelConfig), settingsData.Option == 0 & channelConfigCreated ? SettingClicked : null, channelConfig, !channelConfigCreated)
							{
								Name = "ArrayPlacementType"
							};
							channelConfigParentSetting.AddSetting(channelConfigSetting);

							// The count spinner is loaded with the view model before it is wrapped
							// in its row, and its changes go to NumericValue_ValueChanged.
							SettingWithUpDownControl channelCount = new SettingWithUpDownControl("ChannelCount", Project, SettingWithUpDownControl.SettingTypeEnum.ReceiverCount);
							channelCount.LoadData(channelConfig);
							channelCount.ValueChanged += NumericValue_ValueChanged;
							BaseSettingControl channelCountSettingControl = new BaseSettingControl("ChannelCount")
							{
								Name = "ChannelCount"
							};
							channelCountSettingControl.LoadData(channelCount);
							channelConfigParentSetting.AddSetting(channelCountSettingControl);

                            // Evenly spaced arrays show a centre position, a separation spinner
                            // and a computed width. Free placement instead shows custom positions
                            // per channel and the coverage between the outer channels.
                            if (settingsData.Option == 0)
							{
								var positionCenterControl = new SettingWithPositionCenterControl(Project);
								positionCenterControl.LoadData(channelConfig);
								BaseSettingControl positionCenterSettingControl = new BaseSettingControl("ChannelPositionCentre", channelConfig)
								{
									Name = "ChannelPositionCentre"
								};
								positionCenterSettingControl.LoadData(positionCenterControl);
								channelConfigParentSetting.AddSetting(positionCenterSettingControl);

								var channelSeparation = new SettingWithUpDownControl("ChannelArraySeparation", Project, SettingWithUpDownControl.SettingTypeEnum.ChannelSeparation);
								channelSeparation.LoadData(channelConfig);
								channelSeparation.ValueChanged += NumericValue_ValueChanged;
								BaseSettingControl channelSeparationSettingControl = new BaseSettingControl("ChannelArraySeparation", channelConfig)
								{
									Icon = Properties.Resources.meassurement_icon,
									Name = "ChannelSeparation"
								};
								channelSeparationSettingControl.LoadData(channelSeparation);
								channelConfigParentSetting.AddSetting(channelSeparationSettingControl);

								// Width has no handler, so it is display text only.
								BaseSettingControl widthSetting = new BaseSettingControl("ChannelArrayWidth", QuadaLor.Language.Resources.Width_Text, GetSettingValueAsText("ChannelArrayWidth", channelConfig), null)
								{
									Icon = Properties.Resources.meassurement_icon,
									Name = "ChannelWidth"
								};
								channelConfigParentSetting.AddSetting(widthSetting);
							}
							else
							{
                                var positionCenterControl = new SettingWithCustomPositionControl(Project);
                                positionCenterControl.LoadData(channelConfig);
                                BaseSettingControl positionCenterSettingControl = new BaseSettingControl("ChannelCustomPosition", channelConfig)
                                {
                                    Name = "ChannelCustomPosition"
                                };
                                positionCenterSettingControl.LoadData(positionCenterControl);
                                channelConfigParentSetting.AddSetting(positionCenterSettingControl);

                                // WidthBetweenOuterChannels is held in metres and converted for
                                // the current unit system. For example, a converted value of 2.5
                                // is shown as 2.500 followed by the distance unit string, because
                                // N3 keeps three decimals.
                                double meterOrFeet = CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, channelConfig.WidthBetweenOuterChannels);
                                string widthValue = $"{meterOrFeet:N3} {Constants.DistanceUnitStringMeterOrFeet}";

                                BaseSettingControl widthSetting = new BaseSettingControl("ChannelArrayWidth", QuadaLor.Language.Resources.ArrayCoverage_Text, widthValue, null, channelConfig)
                                {
                                    Icon = Properties.Resources.meassurement_icon,
                                    Name = "ChannelWidth"
                                };
                                channelConfigParentSetting.AddSetting(widthSetting);
                            }

							var channelAntennaSeparation = new SettingWithUpDownControl("ChannelAntennaSeparation", Project, SettingWithUpDownControl.SettingTypeEnum.ChannelAntennaSeparation);
							channelAntennaSeparation.LoadData(channelConfig);
							BaseSettingControl channelAntennaSeparationSettingControl = new BaseSettingControl("ChannelAntennaSeparation", channelConfig)
							{
								Name = "ChannelAntennaSeparation"
							};
							channelAntennaSeparationSettingControl.LoadData(channelAntennaSeparation);
							channelConfigParentSetting.AddSetting(channelAntennaSeparationSettingControl);

							container.AddSettings(channelConfigParentSetting, "ChannelBasicSettingsGroup");
						}
					}
					break;
				case SettingsTypeEnum.ProjectOverview:
					{
						// The name group carries the ProjectOverviewGroup identifier. Both groups
						// are collected in containersToAdd and handed to the container in one
						// AddSettings call.
						BaseSettingsContainerControl projectNameSetting = new BaseSettingsContainerControl()
						{
							Title = QuadaLor.Language.Resources.ProjectSettings_Text,
							Width = widthForGroupContainers,
							Identifier = "ProjectOverviewGroup",
							Name = "ProjectGroup"
						};

						string projectOverview = GetSettingValueAsText("ProjectOverviewSetting");

						// The overview raises the shared icon size limit to 64 by 64 pixels and
						// uses an 18 point sans-serif font. The row has no handler, so it only
						// shows the text built by GetSettingValueAsText.
						BaseSettingControl.MaximumIconSize = new Size(64, 64);
						BaseSettingControl projectName = new BaseSettingControl("ProjectOverviewSetting", "", projectOverview, null, null, false)
						{
							Icon = Properties.Resources.file_icon,
							Name = "ProjectName",
							AlignCenter = false,
							Font = new Font(FontFamily.GenericSansSerif, 18)
						};
						container.Title = QuadaLor.Language.Resources.ProjectOverview_Text;
						
						projectNameSetting.AddSetting(projectName);

						var editSettings = new BaseSettingsContainerControl()
						{
							Title = QuadaLor.Language.Resources.EditProject_Text,
							Width = widthForGroupContainers,
							Identifier = "ProjectOverviewEdit"
						};

						// OnlyAccept mode, with its button text set to the edit-project label,
						// gives one button whose click goes to EditSettings_ButtonClicked.
						SettingWithOkCancelControl okCancelSettingControl = new SettingWithOkCancelControl(Project, SettingWithOkCancelControl.SettingTypeEnum.OnlyAccept);
						okCancelSettingControl.LoadData(Project);
						okCancelSettingControl.ButtonClicked += EditSettings_ButtonClicked;
						okCancelSettingControl.SetButtonText("OK", QuadaLor.Language.Resources.EditProject_Text);

						BaseSettingControl editSetting = new BaseSettingControl("ProjectEditSettings")
						{
							Name = "EditSettings"
						};

						editSetting.LoadData(okCancelSettingControl);
						editSettings.AddSetting(editSetting);

						projectNameSetting.ResumeLayout();

						containersToAdd.Add(projectNameSetting);
						containersToAdd.Add(editSettings);

						container.AddSettings(containersToAdd);
					}
					break;
				case SettingsTypeEnum.ProjectSettings:
					{
						BaseSettingsContainerControl projectNameSetting = new BaseSettingsContainerControl()
						{
							Title = QuadaLor.Language.Resources.Project_Text,
							Width = widthForGroupContainers,
							Identifier = "ProjectOverviewGroup",
							Name = "ProjectGroup"
						};

						// The project name is clickable only for a new project. For an existing
						// project the handler stays null and the trailing flag is true, and a null
						// name is shown as <Empty>.
						EventHandler<BaseSettingControl.ClickEventArgs> handler = null;
						if(_settingsAreForNewProject)
						{
							handler = NameClicked;
							container.Title = QuadaLor.Language.Resources.NewProject_Text;
						}
						else
						{
							container.Title = QuadaLor.Language.Resources.ProjectSettings_Text;
						}

                        BaseSettingControl projectName = new BaseSettingControl("ProjectName", QuadaLor.Language.Resources.ProjectName_Text, Project.Name ?? "<Empty>", handler, null, !_settingsAreForNewProject)
						{
							Icon = Properties.Resources.file_icon,
							Name = "ProjectName"
						};
						projectNameSetting.AddSetting(projectName);
						containersToAdd.Add(projectNameSetting);

						// In one-receiver mode the page shows a receiver configuration row in
						// place of the channel configuration group.
						if(ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.OneReceiver)
						{
							BaseSettingsContainerControl projectReceiverChannelSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.OneReceiverMode_Text,
								Width = widthForGroupContainers,
								Identifier = "OneReceiverGroup"
							};

							BaseSettingControl projectReceiverCnannelSetting = new BaseSettingControl("ReceiverConfigSetting", QuadaLor.Language.Resources.ReceiverConfig_Text, GetSettingValueAsText("ReceiverConfigSetting"), ReceiverConfigClicked)
							{
								Name = "OneReceiverChannel"
							};
							projectReceiverChannelSetting.AddSetting(projectReceiverCnannelSetting);
							containersToAdd.Add(projectReceiverChannelSetting);
						}
						else
						{
							BaseSettingsContainerControl projectChannelSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.Channel_Text,
								Width = widthForGroupContainers,
								Identifier = "ChannelGroup"
                            };

							string projectChannel = GetSettingValueAsText("ProjectChannel");
							BaseSettingControl projectChannelConfig = new BaseSettingControl("ProjectChannel", QuadaLor.Language.Resources.ChannelConfiguration_Text, projectChannel, SettingClicked)
							{
								Icon = Properties.Resources.documentmap_32x32,
								Name = "ChannelConfiguration"
							};

                            // For an existing project, the left and right buttons for switching
                            // arrays are turned on only when the project has more than one array
                            // and more than one array is allowed; otherwise they are turned off.
                            // For a new project the control's default is left as it is.
                            if (!_settingsAreForNewProject)
							{
                                if(settingsData.Project.ReceiverList.ArrayInformation.Count > 1 && Constants.MaximumAllowedArrays > 1)
                                {
                                    projectChannelSetting.LeftAndRightButtons = true;
                                    projectChannelSetting.LeftOrRightClicked += ChannelGroup_LeftOrRightClicked;
                                }
                                else
                                {
                                    projectChannelSetting.LeftAndRightButtons = false;
                                }
							}

							projectChannelSetting.AddSetting(projectChannelConfig);
							containersToAdd.Add(projectChannelSetting);
						}

						BaseSettingsContainerControl positionOverviewSetting = new BaseSettingsContainerControl()
						{
                            Title = QuadaLor.Language.Resources.Position_Text,
							Width = widthForGroupContainers,
							Identifier = "PositionOverviewGroup"
						};

						string positioningInfo = GetSettingValueAsText("PositionOverviewSetting");

						BaseSettingControl positioningOverview = new BaseSettingControl("PositionOverviewSetting", QuadaLor.Language.Resources.PositionSystem_Text,
							positioningInfo, PositioningOverviewClicked)
						{
							Icon = Properties.Resources.geopoint_32x32,
							Name = "PositioningOverview"
						};
						// This assignment replaces the name set in the initializer, so the row's
						// final Name is positionInfo.
						positioningOverview.Name = "positionInfo";
						positionOverviewSetting.AddSetting(positioningOverview);
						containersToAdd.Add(positionOverviewSetting);

						BaseSettingsContainerControl acquireOverviewSetting = new BaseSettingsContainerControl()
                        {
                            Title = QuadaLor.Language.Resources.DataAcquisition_Text,
							Width = widthForGroupContainers,
							Identifier = "ProjectAcquireGroup"
						};

						string acquireInfo = GetSettingValueAsText("AcquireOverviewSetting");

						// The icon follows the trigger source: the time icon for
						// TriggerSourceEnum.Time and the wheel icon for any other source.
						BaseSettingControl acquireOverview = new BaseSettingControl("AcquireOverviewSetting", QuadaLor.Language.Resources.Acquire_Text, acquireInfo, AcquireOverviewClicked)
						{
							Name = "AcquireOverview",
							Icon = Project.TriggerSourceType == TriggerSourceEnum.Time ? Properties.Resources.time_32x32 : Properties.Resources.wheel_second_icon
						};
						acquireOverviewSetting.AddSetting(acquireOverview);
						containersToAdd.Add(acquireOverviewSetting);

						projectNameSetting.ResumeLayout();

						// Groups are added in the order they were collected: name, then receiver
						// or channel, then position, then acquisition.
						container.AddSettings(containersToAdd);
					}
					break;
				case SettingsTypeEnum.AcquireSettings:
					{
						if (container.FindSettingGroup("ProjectAcquireSettingGroup") == null)
						{
							BaseSettingsContainerControl projectAcquireSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.Acquire_Text,
								Width = widthForGroupContainers,
								Identifier = "ProjectAcquireSettingGroup"
							};

							// The trigger type can only be changed while no swath exists, or for a new project.
							EventHandler<BaseSettingControl.ClickEventArgs> handler = null;
							// New projects and projects without swaths get the click handler; in
							// every other case the row has none.
							if (_settingsAreForNewProject || !Project.DoesAnySwathExist)
							{
								handler = SettingClicked;
							}

							// The trailing flag is the exact negation of the condition that sets
							// handler, so a clickable row is never flagged and a flagged row never
							// has a handler.
							BaseSettingControl projectTriggerType = new BaseSettingControl("TriggerTypeSetting", QuadaLor.Language.Resources.TriggerType_Text, Project.TriggerSourceType.ToString(),
								handler, null, !_settingsAreForNewProject && Project.DoesAnySwathExist)
							{
								Icon = Project.TriggerSourceType == TriggerSourceEnum.Time ? Properties.Resources.time_32x32 : Properties.Resources.wheel_second_icon,
								Name = "TriggerType"
							};
							projectAcquireSetting.AddSetting(projectTriggerType);
							containersToAdd.Add(projectAcquireSetting);

							// Extra groups for the chosen trigger type come from
							// CreateSettingsForTriggerType. When it returns null, only the trigger
							// type group is added.
							var triggerSettings = CreateSettingsForTriggerType(Project, Project.TriggerSourceType, _settingsAreForNewProject);
							if (triggerSettings != null)
							{
								containersToAdd.Add(triggerSettings);
							}

							// add a collection of one or more group settings to the container.
							container.AddSettings(containersToAdd);
							ResumePainting(container);

							// The application-level DeveloperMode setting chooses between a time
							// window row and a samples row. In both cases the value is an editable
							// spinner while no swath exists or the project is new, and read-only
							// text otherwise.
							if (!Properties.Settings.Default.DeveloperMode)
							{
								var projectMeasureDepthSetting = new BaseSettingsContainerControl()
								{
									Title = QuadaLor.Language.Resources.TimeWindow_Text,
									Width = widthForGroupContainers
								};

								BaseSettingControl measureDepth;
								if (_settingsAreForNewProject || !Project.DoesAnySwathExist)
								{
									SettingWithUpDownControl measureDepthCtrl = new SettingWithUpDownControl("ProjectMeasureDepthSetting", Project, SettingWithUpDownControl.SettingTypeEnum.Depth);
									measureDepth = new BaseSettingControl("ProjectMeasureDepthSetting")
									{
										Icon = Properties.Resources.file_icon,
										Name = "MeasureDepth"
									};
									measureDepth.LoadData(measureDepthCtrl);
								}
								else
								{
                                    measureDepth = new BaseSettingControl("ProjectMeasureDepthSetting", QuadaLor.Language.Resources.TimeWindow_Text, GetSettingValueAsText("ProjectMeasureDepthSetting"), null, null, true)
                                    {
										Name = "MeasureDepth"
									};
								}
								projectMeasureDepthSetting.AddSetting(measureDepth);

								// These groups have their own identifiers, but only
								// ProjectAcquireSettingGroup is checked before the acquire page is
								// built.
								container.AddSettings(projectMeasureDepthSetting, "ProjectMeasureDepthGroup");
							}
							else
							{
								var projectSampleSetting = new BaseSettingsContainerControl()
								{
									Title = QuadaLor.Language.Resources.Samples_Text,
									Width = widthForGroupContainers
								};

								BaseSettingControl measureSamples;
								if (_settingsAreForNewProject || !Project.DoesAnySwathExist)
								{
									SettingWithUpDownControl measureSamplesCtrl = new SettingWithUpDownControl("SampleSetting", Project, SettingWithUpDownControl.SettingTypeEnum.Samples);
									measureSamples = new BaseSettingControl("SampleSetting")
									{
										Name = "AqcuireMeasureSamples"
									};
									measureSamples.LoadData(measureSamplesCtrl);
								}
								else
								{
                                    measureSamples = new BaseSettingControl("SampleSetting", QuadaLor.Language.Resources.Samples_Text, GetSettingValueAsText("SampleSetting"), null, null, true)
									{
										Name = "Samples"
									};
								}
								projectSampleSetting.AddSetting(measureSamples);

								container.AddSettings(projectSampleSetting, "MeasureSamplesGroup");
							}
						}
					}
					break;

				case SettingsTypeEnum.CommunicationConfiguration:
					{
						if (container.FindSettingGroup("CommunicationSettingGroup") == null)
						{
							BaseSettingsContainerControl communicationSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.CommunicationSettings_Text
							};

							// SettingObject is cast to string here, so any other non-null type
							// throws InvalidCastException. The connection method row is added only
							// for the exact value GpsConnectionTypeChannel, while the baud rate
							// row is always added.
							if (((string)settingsData.SettingObject) == "GpsConnectionTypeChannel")
							{
								BaseSettingControl communicationConnection = new BaseSettingControl("CommunicationMethodSetting", QuadaLor.Language.Resources.ConnectionMethod_Text,
									GetSettingValueAsText("CommunicationMethodSetting"), CommunicationSettingsClicked, settingsData.SettingObject)
								{
									Name = "CommunicationMethod"
								};
								communicationSetting.AddSetting(communicationConnection);
							}

							// The baud rate shown comes from the shared serial port settings in
							// CoreService, not from settingsData.
							BaseSettingControl gpsBaudRateSetting
								= new BaseSettingControl("ProjectCommunicationBaudRateSetting", QuadaLor.Language.Resources.BaudRate_Text,
									CoreService.SerialPortSettingsForExternalAppliance.BaudRate.ToString(), CommunicationSettingsClicked,
									settingsData.SettingObject)
								{
									Name = "BaudRate"
								};
							communicationSetting.AddSetting(gpsBaudRateSetting);

							container.AddSettings(communicationSetting, "CommunicationSettingGroup");
							// This is called only after the group has been added, and it passes
							// the current advanced-settings flag.
							ShowSettingsForCommunicationSettings(_showAdvancedCommunicationSettings, false);
						}
					}
					break;
				case SettingsTypeEnum.PositioningSettings:
					{
						if (container.FindSettingGroup("PositionSettingsGroup") == null)
						{
							BaseSettingsContainerControl communicationSetting = new BaseSettingsContainerControl()
							{
								Title = QuadaLor.Language.Resources.PositioningSettings_Text
							};

							BaseSettingControl connectionSetting = null;

							EventHandler<BaseSettingControl.ClickEventArgs> handler = null;
							// The rule matches the trigger type: the positioning system can be
							// picked only for a new project or while no swath exists, and the
							// trailing flag is set exactly when it cannot.
							if(_settingsAreForNewProject || !Project.DoesAnySwathExist)
							{
								handler = SettingClicked;
							}

                            connectionSetting = new BaseSettingControl("PositioningSystemSetting", QuadaLor.Language.Resources.PositionSystem_Text,
									Project.PositioningSystem.ToString(), handler, null, !_settingsAreForNewProject && Project.DoesAnySwathExist)
								{
									Name = "PositionSystem"
								};
							communicationSetting.AddSetting(connectionSetting);

							container.AddSettings(communicationSetting, "PositionSettingsGroup");
							// ShowSettingsForPositioningSystem runs once the base group is in
							// place, with the project's current positioning system.
							ShowSettingsForPositioningSystem(Project.PositioningSystem, false);
						}
					}
					break;
				case SettingsTypeEnum.ReceiverSettings:
					{
						if (container.FindSettingGroup("ProjectReceiverChannelGroup") == null)
						{
							// Receiver groups are built only when at least one receiver is
							// connected.
							if (Project.ReceiverList.ConnectedReceivers > 0)
							{
								BaseSettingsContainerControl projectReceiverChannelSetting = new BaseSettingsContainerControl()
								{
									Title = QuadaLor.Language.Resources.ReceiverConfig_Text
								};

								BaseSettingControl projectChannelSetting = new BaseSettingControl("ReceiverChannelSetting", QuadaLor.Language.Resources.Channel_Text,
									GetSettingValueAsText("ReceiverChannelSetting"), SettingClicked)
								{
									Name = "ReceiverChannel"
								};
								projectReceiverChannelSetting.AddSetting(projectChannelSetting);

								container.AddSettings(projectReceiverChannelSetting, "ProjectReceiverChannelGroup");

								var projectStacksSetting = new BaseSettingsContainerControl()
								{
									Title = QuadaLor.Language.Resources.Stacks_Text
								};

								BaseSettingControl projectStacksSettingControl = null;
								// Changes from the stacks spinner go to NumericValue_ValueChanged,
								// the same handler the channel spinners use.
								var stacks = new SettingWithUpDownControl("ReceiverStacksSetting", Project, SettingWithUpDownControl.SettingTypeEnum.Stacks);
								stacks.ValueChanged += NumericValue_ValueChanged;
								projectStacksSettingControl = new BaseSettingControl("ReceiverStacksSetting")
								{
									Name = "Stacks"
								};
								projectStacksSettingControl.LoadData(stacks);
								projectStacksSetting.AddSetting(projectStacksSettingControl);

								container.AddSettings(projectStacksSetting, "ProjectReceiverStacksGroup");

								// Runs are shown only when the project's own DeveloperMode is set,
								// which is separate from the application setting used in the
								// acquire branch.
								if (Project.DeveloperMode)
								{
									var projectRunsSetting = new BaseSettingsContainerControl()
									{
										Title = QuadaLor.Language.Resources.Runs_Text
									};

									BaseSettingControl projectRunsSettingControl = null;
									var runsAcqusition = new SettingWithUpDownControl("ReceiverRunsSetting", Project, SettingWithUpDownControl.SettingTypeEnum.Runs);
									runsAcqusition.ValueChanged += NumericValue_ValueChanged;
									projectRunsSettingControl = new BaseSettingControl("ReceiverRunsSetting")
									{
										Name = "Runs"
									};
									projectRunsSettingControl.LoadData(runsAcqusition);
									projectRunsSetting.AddSetting(projectRunsSettingControl);

									container.AddSettings(projectRunsSetting, "ProjectReceiverRunsGroup");
								}
							}
							else
							{
								// This return skips the error handling and the Tag assignment. The
								// empty container stays in _settingsCreated, so a later call
								// reuses it and, finding no ProjectReceiverChannelGroup, tries to
								// build the page again.
								container.ResumeLayout();
								return null; // The settings are created but not displayed, so the error is not shown
							}
						}
					}
					break;
				case SettingsTypeEnum.WheelConfiguration:
					{
						if (container.FindSettingGroup("WheelGroup") == null)
						{
							WheelInfo wheel = null;
							// A supplied WheelInfo is edited in place. Otherwise a new one is
							// created and stored in SettingObject so the caller can read the
							// result.
							if (settingsData.SettingObject != null)
							{
								wheel = (WheelInfo)settingsData.SettingObject;
							}
							else
							{
								wheel = new WheelInfo();
								settingsData.SettingObject = wheel;
							}

							BaseSettingsContainerControl wheelConfigSetting = new BaseSettingsContainerControl(Project)
							{
								Title = QuadaLor.Language.Resources.Wheel_Text
							};

							BaseSettingControl wheelNameSetting = new BaseSettingControl("WheelName", QuadaLor.Language.Resources.WheelName_Text, wheel.Name, NameClicked, wheel)
							{
								Icon = Properties.Resources.file_icon,
								Name = "WheelName"
							};
							BaseSettingControl.MaximumIconSize = wheelNameSetting.Icon.Size;
							wheelConfigSetting.AddSetting(wheelNameSetting);

							BaseSettingControl wheelConfigSettingControl = new BaseSettingControl("WheelCalibrationSetting", QuadaLor.Language.Resources.WheelCalibration_Text,
								GetSettingValueAsText("WheelCalibrationSetting", wheel), SettingClicked, wheel)
							{
								Icon = Properties.Resources.file_icon,
								Name = "WheelCalibration"
							};
							wheelConfigSetting.AddSetting(wheelConfigSettingControl);

							BaseSettingControl wheelOneDirectionalModeSetting = new BaseSettingControl("WheelOneDirectionalSetting", QuadaLor.Language.Resources.WheelDirectionalMode_Text,
								GetSettingValueAsText("WheelOneDirectionalSetting", wheel), SettingClicked, wheel)
							{
								Name = "WheelOneDirectionalSetting"
							};
							wheelConfigSetting.AddSetting(wheelOneDirectionalModeSetting);

							container.AddSettings(wheelConfigSetting, "WheelGroup");
						}
					}
					break;
				case SettingsTypeEnum.SurfaceFeatures:
					{
						// SettingObject must be a sequence of MapObjectDefinition, and a null
						// value makes OrderBy throw ArgumentNullException. Features are sorted by
						// object type, then by feature code.
						var features = ((IEnumerable<MapObjectDefinition>)settingsData.SettingObject).OrderBy(o => o.MapObjectType).ThenBy(o => o.FeatureCode);
						int index = 0;
						foreach (var feature in features)
						{
							// Each feature gets its own group that carries the feature as UserData
							// and the caller's selection callback. The title joins code and type,
							// so code K of type Line gives K (Line).
							var featureSetting = new BaseSettingsContainerControl(Project)
							{
								Title = $"{feature.FeatureCode} ({feature.MapObjectType})",
								IndicatorColor = feature.ObjectColor,
								SelectedCallback = settingsData.SelectionCallback,
								UserData = feature
							};

							string settingsText;

							// Lines show their width and every other type shows size and symbol.
							// For example, a line with Width 0.5 reads Width 0.5m.
							if(feature.MapObjectType == MapObjectTypeEnum.Line)
							{
								settingsText = $"Width {feature.Width}m";
							}
							else
							{
								settingsText = $"Size {feature.SymbolSize}m, Symbol: {feature.Symbol}";
							}

							// index makes the row key and the group identifier unique per feature,
							// as SurfaceFeatureOverview0, SurfaceFeatureOverview1 and so on, in
							// sorted order.
							var featureOverview = new BaseSettingControl($"SurfaceFeatureOverview{index}", settingsText, null, SurfaceFeatureClicked, feature, false);
							featureSetting.AddSetting(featureOverview);

							container.AddSettings(featureSetting, $"SurfaceFeatureOverview{index}");
							index++;
						}
					}
					break;
				case SettingsTypeEnum.SurfaceFeature:
					{
						var surfaceFeature = (MapObjectDefinition)settingsData.SettingObject;

						// Name and type are editable when Option is 0 or the feature is new.
						// Otherwise they have no handler and the trailing flag is set.
						bool showSettings = settingsData.Option == 0 || surfaceFeature.NewFeature;

						BaseSettingsContainerControl surfaceFeatureNameSetting = new BaseSettingsContainerControl(Project)
						{
							Title = QuadaLor.Language.Resources.FeatureCode_Text
						};
						
						BaseSettingControl surfaceFeatureName = new BaseSettingControl("SurfaceFeatureName", surfaceFeature.FeatureCode, null,
							showSettings ? SurfaceFeatureSettingClicked : null, surfaceFeature, !showSettings);
						surfaceFeatureNameSetting.AddSetting(surfaceFeatureName);

						containersToAdd.Add(surfaceFeatureNameSetting);

						BaseSettingsContainerControl surfaceFeatureTypeSetting = new BaseSettingsContainerControl(Project)
						{
							Title = QuadaLor.Language.Resources.FeatureType_Text
						};

						BaseSettingControl surfaceFeatureType = new BaseSettingControl("SurfaceFeatureType", surfaceFeature.MapObjectType.ToString(), null, showSettings ? SurfaceFeatureSettingClicked : null, surfaceFeature, !showSettings);
						surfaceFeatureTypeSetting.AddSetting(surfaceFeatureType);
						containersToAdd.Add(surfaceFeatureTypeSetting);

						BaseSettingsContainerControl surfaceFeatureColor = new BaseSettingsContainerControl(Project)
						{
							Title = QuadaLor.Language.Resources.Color_Text
						};

                        // The color editor gets the feature, the ColorcHanged callback and the
                        // current object color, so color changes are reported through that
                        // callback.
                        SettingWithColorControl surfaceFeatureCategoryColorSettingControl = new SettingWithColorControl(null);
						surfaceFeatureCategoryColorSettingControl.LoadData(surfaceFeature, ColorcHanged, surfaceFeature.ObjectColor);

						BaseSettingControl surfaceFeatureCategoryColorSetting = new BaseSettingControl("SurfaceFeatureColor");
						surfaceFeatureCategoryColorSetting.LoadData(surfaceFeatureCategoryColorSettingControl);

						surfaceFeatureColor.AddSetting(surfaceFeatureCategoryColorSetting);
						containersToAdd.Add(surfaceFeatureColor);

						container.AddSettings(containersToAdd);
						// ObjectHandled records which feature this container edits, and
						// ShowSettingsForSurfaceFeature is called only after the base groups have
						// been added.
						container.ObjectHandled = surfaceFeature;
						ShowSettingsForSurfaceFeature(surfaceFeature, false);
					}
					break;
			}

			// Errors are shown only when the caller asks for them and at least one entry exists.
			// Otherwise any error group left from an earlier call is removed below.
			if(settingsData.ShowErrors && _errorsToDisplay != null && _errorsToDisplay.Count > 0)
			{
				string errorDetails = null;
				// The loop overwrites errorDetails on each pass, so only the value of the last
				// entry enumerated is shown.
				foreach (var kvp in _errorsToDisplay)
				{
					errorDetails = kvp.Value;
				}
				var errorIcon = ImageResourceCache.Default.GetImage(Constants.IconError);
				// The error group is looked up first so that repeated calls update one group
				// instead of adding another.
				var errorSetting = container.FindSettingGroup("ErrorGroup");
				BaseSettingControl setting = null;
				if (errorSetting == null)
				{
					errorSetting = new BaseSettingsContainerControl(Project)
					{
						Title = QuadaLor.Language.Resources.ErrorsDetected_Text,
						Name = "ErrorGroup"
					};

					container.AddSettings(errorSetting, "ErrorGroup");
				}
				else
				{
					// When the group exists, the text of its ErrorInfo row is replaced in place.
					// If the group exists without that row, setting stays null and a row is
					// created below.
					setting = errorSetting.FindSetting("ErrorInfo");
					if(setting != null)
					{
                        setting.CurrentValue = errorDetails;
					}
				}

				// A new row gets white text on a red group, with the error icon from the image
				// cache.
				if(setting == null)
				{
					setting = new BaseSettingControl("ErrorInfo", QuadaLor.Language.Resources.Errors_Text, errorDetails, null, null, false)
					{
						Icon = errorIcon,
						Name = "ErrorInfo",
						ForeColor = Color.White
					};
					errorSetting.OverrideBackColor = Color.Red;
					errorSetting.OverrideForeColor = Color.White;
					errorSetting.AddSetting(setting);
				}
			}
			else if (container.FindSettingGroup("ErrorGroup") != null)
			{
				container.RemoveGroup("ErrorGroup");
			}

			// Tag records the setting type, which for a new project has already been rewritten to
			// ProjectSettings.
			container.Tag = settingsData.SettingType;
			// This call pairs with the SuspendLayout before the switch.
			container.ResumeLayout();

			return container;
		}
    }
}
