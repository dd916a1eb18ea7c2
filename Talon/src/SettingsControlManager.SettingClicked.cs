/*
 * Builds the list of choices for a clicked setting control, works out which choice is current, and
 * opens a selection form showing them. SettingClicked switches on the click's Identifier string.
 * Each case fills either a flat list of identity/label pairs or, for channel configurations when
 * no receiver is current, a dictionary of grouped lists. It also records the identity to
 * preselect. After the switch, if either collection was set, the form is filled, parented to the
 * sender's topmost settings parent, and passed to SettingControlLocationRequest with
 * SettingSelected as the close callback. Identifiers that match no case leave both collections
 * null, so nothing opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using Prism.Events;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.ViewModels;
using Talon.Properties;
using Resources = QuadaLor.Language.Resources;

namespace Talon
{
    public static partial class SettingsControlManager
    {
        #region Clickevents

        /// <summary>
        /// The sender is cast to Control for the parent lookup, so it must be one. HandledObject
        /// goes to the form unchanged. For some identifiers it is also cast to
        /// ChannelConfigListViewModel or WheelInfo and must be of that type, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private static void SettingClicked(object sender, BaseSettingControl.ClickEventArgs clickEventArgs)
        {
            // Each inner array is a pair: index 0 is the identity string used to match and report
            // a choice, index 1 is the text shown to the user.
            List<string[]> displayItems = null;
            // Maps a group caption to that group's identity/label pairs. Only the channel
            // configuration case fills it, and only when no receiver is current. The form uses it
            // only if displayItems is null.
            Dictionary<string, List<string[]>> managedList = null;
            // Identity to preselect in the form. It stays null in cases that never set it, such as
            // wheel calibration.
            string currentSettingValue = null;

            switch (clickEventArgs.Identifier)
            {
                case "ProjectChannel":

                    // With no defined channel configurations, both collections stay null. The
                    // empty-list warning below does not fire, and the method ends without showing
                    // a form.
                    if (CoreService.DefinedChannelConfigurations != null)
                    {
                        // Keeps configurations with a non-empty Id. Reconstructed ones are dropped
                        // unless they are the project's current configuration, so that one can
                        // still be listed and preselected.
                        var channelConfigssToDisplay = CoreService.DefinedChannelConfigurations.Where(
                            o => o.Id != Guid.Empty && (o.ConfigurationType != ConfigurationTypeEnum.Reconstructed ||
                                                        (Project.ChannelConfiguration != null && o.Id == Project.ChannelConfiguration.Id))).ToList();
                        // With receivers connected, only configurations bound to no receiver
                        // (ReceiverId 0) or to the current receiver are kept. They must also have
                        // exactly two channels per receiver. Example: three receivers keep only
                        // configurations whose Count is 6.
                        if (Project != null &&
                            Project.ReceiverList.Count > 0)
                        {
                            // Only display channel configurations for this amount of receivers...
                            channelConfigssToDisplay = channelConfigssToDisplay.Where(o =>
                                (o.ReceiverId == 0 || o.ReceiverId == Project.CurrentReceiverId) && 
                                o.Count == Project.ReceiverList.Count * 2).ToList();
                        }

                        if (channelConfigssToDisplay != null)
                        {
                            // A current receiver id of 0 groups the configurations by ReceiverId,
                            // with captions "Raptor 0", "Raptor 1" and so on in ascending id
                            // order. Any other id gives a flat list.
                            if (Project.CurrentReceiverId == 0)
                            {
                                managedList = channelConfigssToDisplay
                                    .GroupBy(o => o.ReceiverId)
                                    .OrderBy(o => o.Key)
                                    .ToDictionary(o => string.Format("Raptor {0}", o.Key),
                                        o => o.Select(o1 => new[] { o1.Id.ToString(), o1.Name }).ToList());
                            }
                            else
                            {
                                displayItems = channelConfigssToDisplay.Select(o => new[] { o.Id.ToString(), o.Name })
                                    .ToList();
                            }
                        }
                    }

                    // An empty list after filtering is reported with a specific warning instead of
                    // opening an empty form. Returning here also skips the generic "no items"
                    // check further down.
                    if ((displayItems != null && displayItems.Count == 0) ||
                        (managedList != null
                         && managedList.Count == 0))
                    {
                        if (Project.ReceiverList.Count > 0)
                        {
                            string msgText;
                            // When the current receiver id is not uint.MaxValue, the message names
                            // the first receiver's first frequency and the receiver count.
                            // Otherwise the mixed-mode text is shown. The receiver type list pairs
                            // uint.MaxValue with the mixed label.
                            if (Project.CurrentReceiverId != uint.MaxValue)
                            {
                                msgText = String.Format(Resources.Error_NoChannelConfigExistForConnectedReceivers_String,
                                        RaptorData.Utility.GetFrequencyString(Project.ReceiverList[0].Frequency[0]),
                                        Project.ReceiverList.Count);
                            }
                            else
                            {
                                msgText = Resources.Error_NoChannelConfigExistForConnectedReceivers_MixedMode_Text;
                            }
                            XtraMessageBox.Show(msgText, Resources.ChannelConfiguration_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // Reached when filtering left nothing and no receivers are connected.
                        XtraMessageBox.Show(Resources.Error_NoChannelConfigExist_Text, Resources.ChannelConfiguration_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Empty string when the project has no channel configuration, so the form gets
                    // no configuration Id to preselect.
                    currentSettingValue = Project.ChannelConfiguration != null ? Project.ChannelConfiguration.Id.ToString() : "";
                    break;
                

                case "ProjectWheelSetting":

                    if (CoreService.DefinedWheels != null)
                    {
                            // Same rule as for channels: non-empty Id, and no reconstructed
                            // entries except the one currently in use. Wheels get no
                            // receiver-based filtering.
                            var wheelsToDisplay = CoreService.DefinedWheels.Where(
                                o => o.Id != Guid.Empty && (o.ConfigurationType != ConfigurationTypeEnum.Reconstructed ||
                                                            (Project.WheelConfiguration != null &&
                                                             (o.Id == Project.WheelConfiguration.Id)))).ToList();
                            if (wheelsToDisplay != null)
                            {
                                displayItems = wheelsToDisplay.Select(o => new[] { o.Id.ToString(), o.Name }).ToList();
                            }
                    }

                    currentSettingValue = Project.WheelConfiguration != null ? Project.WheelConfiguration.Id.ToString() : "";
                    break;

                case "ChannelArrayPlacementType":
                    // HandledObject must be a ChannelConfigListViewModel for this identifier; any
                    // other type throws here.
                    var model = (ChannelConfigListViewModel) clickEventArgs.HandledObject;
                    // Inline and Perpendicular placements can only switch between each other. The
                    // Perpendicular identity is shown with the parallel label.
                    if (model.ArrayPlacementType == ArrayPlacementTypeEnum.Perpendicular ||
                        model.ArrayPlacementType == ArrayPlacementTypeEnum.Inline)
                    {
                        displayItems = new List<string[]>
                                           {
                                               new[]
                                                   {
                                                       (ArrayPlacementTypeEnum.Inline).ToString(),
                                                       Resources.Inline_Text
                                                   },
                                               new[]
                                                   {
                                                       (ArrayPlacementTypeEnum.Perpendicular).ToString(),
                                                       Resources.Parallel_Text
                                                   }
                                           };
                    }
                    else
                    {
                        // Every other placement type is offered Free. Mixed is added only when
                        // mixed channels are allowed and the model's receiver id is uint.MaxValue.
                        displayItems = new List<string[]>
                                           {
                                               new[]
                                                   {
                                                       (ArrayPlacementTypeEnum.Free).ToString(),
                                                       Resources.Free_Text
                                                   }
                                           };
                            if (Settings.Default.AllowMixedChannels && model.ReceiverId == uint.MaxValue)
                            {
                                displayItems.Add(
                                    new[]
                                    {
                                        (ArrayPlacementTypeEnum.Mixed).ToString(),
                                        Resources.Mixed_Text
                                    }
                                );
                            }
                    }

                    // The identities are enum names, so the current placement's ToString matches
                    // the identity built from the same enum value.
                    currentSettingValue = model.ArrayPlacementType.ToString();

                    break;

                case "ReceiverType":
                    // One entry per receiver type returned by CoreService, keyed by its numeric
                    // key, except key 20, which is filtered out.
                    displayItems = CoreService.GetDefaultsForAllReceiverTypes().Where(o1 => o1.Key != 20u).Select(o => new[]
                                                                                {
                                                                                    o.Key.ToString(),
                                                                                    o.Value.ReceiverTypeName
                                                                                }).ToList();

                    // Reuses the model variable declared in the previous case, because all cases
                    // of a switch share one scope.
                    model = (ChannelConfigListViewModel) clickEventArgs.HandledObject;

                    if (Settings.Default.AllowMixedChannels)
                    {
                        // The mixed entry's identity is uint.MaxValue. A model whose ReceiverId is
                        // uint.MaxValue therefore gets that entry preselected at the end of this
                        // case.
                        if (model.ArrayPlacementType == ArrayPlacementTypeEnum.Free || model.ArrayPlacementType == ArrayPlacementTypeEnum.Mixed)
                        {
                            displayItems.Add(
                                new[]
                                {
                                    uint.MaxValue.ToString(),
                                    Resources.Mixed_Text
                                }
                            );
                        }
                    }

                    currentSettingValue = model.ReceiverId.ToString();

                    break;

                case "TotalStationIncomingUnitSettings":
                    // Identities are the fixed strings "Metric" and "Imperial". Preselection below
                    // uses the text of UnitSystemForTotalStation, so it lines up only when that
                    // text equals one of them.
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               "Metric",
                                               Resources.Metric_Text
                                           },
                                           new[]
                                           {
                                               "Imperial",
                                               Resources.Imperial_Text
                                           }
                                       };
                    currentSettingValue = Project.UnitSystemForTotalStation.ToString();
                    break;

                case "PositioningSystemSetting":
                    
                    // Both GPS and None use enum names as identities. GPS is labelled with a fixed
                    // string, while the others use resource texts.
                    displayItems = new List<string[]>
                                        {
                                            new[]
                                                {
                                              (PositioningSystemEnum.GPS).ToString(),
                                              "GPS"
                                                },
                                                new[]
                                                {
                                              (PositioningSystemEnum.TotalStation).ToString(),
                                              Resources.TotalStation_Text
                                                },
                                                new[]
                                                {
                                              (PositioningSystemEnum.None).ToString(),
                                                Resources.None_Text
                                                }
                                       };
                    currentSettingValue = Project.PositioningSystem.ToString();
                    break;

                case "TriggerTypeSetting":

                    // Manual triggering is offered only in one-receiver mode; every other receiver
                    // mode gets Time and Wheel only.
                    if (ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.OneReceiver)
                    {
                        displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               (TriggerSourceEnum.Time).ToString(),
                                               Resources.Time_Text
                                           },
                                           new[]
                                           {
                                               (TriggerSourceEnum.Wheel).ToString(),
                                               Resources.Wheel_Text
                                           },
                                           new[]
                                           {
                                               (TriggerSourceEnum.Manual).ToString(),
                                               Resources.ManualTrid_Text
                                           }
                                       };
                    }
                    else
                    {
                        displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               (TriggerSourceEnum.Time).ToString(),
                                               Resources.Time_Text
                                           },
                                           new[]
                                           {
                                               (TriggerSourceEnum.Wheel).ToString(),
                                               Resources.Wheel_Text
                                           },
                                       };
                    }

                    // When the current trigger source is one not offered in this mode, such as
                    // Manual outside one-receiver mode, no entry carries its identity.
                    currentSettingValue = Project.TriggerSourceType.ToString();
                    break;

                case "WheelCalibrationSetting":
                    // Cast of HandledObject to WheelInfo; it throws if the clicked object is of
                    // another type.
                    WheelInfo wheelInfo =
                        (WheelInfo)clickEventArgs.HandledObject;
                    // No current value is set for this case, so currentSettingValue stays null.
                    // Cancel is listed as an ordinary option with its own identity.
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               "ManualCalibration",
                                               Resources.ManualCalibration_Text
                                           },
                                           new[]
                                           {
                                               "DistanceCalibration",
                                               Resources.MeasuredDistance_Text
                                           },
                                           new[]
                                           {
                                               "Cancel",
                                               Resources.Cancel_Text
                                           }
                                       };
                    
                    // With a positioning system in use, calibration with it is inserted at index
                    // 1. The order is then manual, positioning system, measured distance, cancel.
                    if(Project != null && Project.PositioningSystem != PositioningSystemEnum.None)
                    {
                        displayItems.Insert(1, new[] { "PositionSystemCalibration", Resources.WithCurrentPositioningSystem_Text });
                    }
                        break;

                case "MeasurementDirectionSetting":
                    // Automatic is offered only when a wheel is configured and that wheel is not
                    // one-directional. With no wheel configured, only forward and backward appear.
                    bool showAutomatic = false;
                    if (Project.WheelConfiguration != null && !Project.WheelConfiguration.OneDirectionalWheel)
                    {
                        showAutomatic = true;
                    }

                    // Identities are DirectionEnum's ToString for the raw values 1, -1 and 2,
                    // paired with the forward, backward and automatic labels.
                    if(showAutomatic)
                        displayItems = new List<string[]>
                                        {
                                           new[]
                                               {
                                                   ((DirectionEnum) 1).ToString(),
                                                   Resources.Forward_Text
                                               },
                                               new[]
                                               {
                                                   ((DirectionEnum) (-1)).ToString(),
                                                   Resources.Backward_Text
                                               },
                                               new[]
                                               {
                                                   ((DirectionEnum) 2).ToString(),
                                                   "Automatic"
                                               }
                                       };
                    else
                        displayItems = new List<string[]>
                                        {
                                           new[]
                                               {
                                                   ((DirectionEnum) 1).ToString(),
                                                   Resources.Forward_Text
                                               },
                                               new[]
                                               {
                                                   ((DirectionEnum) (-1)).ToString(),
                                                   Resources.Backward_Text
                                               }
                                       };

                        // Preselects using the project's WheelMeasurementDirection text, which is
                        // compared against the identities built above.
                        currentSettingValue = Project.WheelMeasurementDirection.ToString();
                    break;

                case "ReceiverChannelSetting":
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               "Left",
                                               Resources.Left_Text
                                           },
                                           new[]
                                           {
                                               "Right",
                                               Resources.Right_Text
                                           }
                                       };
                    // Value kept when no receiver is connected.
                    currentSettingValue = "Left";

                    if (Project.ReceiverList.Count > 0)
                    {
                        // Only the first receiver's InternalChannelSetting is consulted. 0 maps to
                        // the left label, 1 to the right label, and any other value to the
                        // left-and-right label.
                        switch (Project.ReceiverList[0].InternalChannelSetting)
                        {
                            case 0:
                                currentSettingValue = Resources.Left_Text;
                                break;
                            case 1:
                                currentSettingValue = Resources.Right_Text;
                                break;
                            default:
                                currentSettingValue = Resources.LeftAndRight_Text;
                                break;
                        }
                    }

                    break;

                case "ReceiverAutostackSetting":
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               "ON",
                                               "Use autostacks"
                                           },
                                           new[]
                                           {
                                               "OFF",
                                               "Manual stacks"
                                           }
                                       };
                    // Autostacks default to on when no receiver is connected. Otherwise the first
                    // receiver's AutoStacks flag alone decides, giving "ON" or "OFF".
                    currentSettingValue = "ON";

                    if (Project.ReceiverList.Count > 0)
                    {
                        currentSettingValue = Project.ReceiverList[0].AutoStacks ? "ON" : "OFF";
                        
                    }

                    break;

                case "WheelOneDirectionalSetting":
                    // HandledObject must be a WheelInfo here. Its own flag, not the project's
                    // wheel, picks the current value.
                    WheelInfo wheelInf =
                        (WheelInfo)clickEventArgs.HandledObject;
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               "OneWay",
                                               Resources.OneDirectional_Text
                                           },
                                           new[]
                                           {
                                               "TwoWay",
                                               Resources.TwowayDirectional_Text + " (recommended)"
                                           }
                                       };

                    // Maps the boolean onto the two fixed identities above: true gives "OneWay",
                    // false gives "TwoWay".
                    currentSettingValue = wheelInf.OneDirectionalWheel ? "OneWay" : "TwoWay";
                    break;

                case "ProjectTSFormat":
             
                    // Identities are TotalStationOutputFormatEnum's ToString for values 0 and 1,
                    // each shown with a fixed label.
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               ((TotalStationOutputFormatEnum)0).ToString(),
                                               "Trimble"
                                           },
                                           new[]
                                           {
                                               ((TotalStationOutputFormatEnum)1).ToString(),
                                               "Leica, pseudo NMEA"
                                           }
                                       }; 

                    currentSettingValue = Project.TotalStationOutputFormat.ToString();

                    break;

                case "WheelTriggerResolutionSetting":

                    // Identities are WheelTriggerResolutionModes' ToString for values 0 and 1,
                    // shown as "Normal" and "High".
                    displayItems = new List<string[]>
                                        {
                                           new[]
                                           {
                                               ((WheelTriggerResolutionModes)0).ToString(),
                                               "Normal"
                                           },
                                           new[]
                                           {
                                               ((WheelTriggerResolutionModes)1).ToString(),
                                               "High"
                                           }
                                       };

                    currentSettingValue = Project.WheelTriggerResolutionMode.ToString();
                    break;
            }

            // Both are null when the identifier matched no case or when no channel configurations
            // were defined. No form is shown in either situation.
            if (displayItems != null || managedList != null)
            {

                // Catches empty results not handled earlier, for example a receiver type list that
                // filtering left empty. Only when both collections are null or empty does the
                // warning appear.
                if ((displayItems == null || displayItems.Count == 0) && (managedList == null || managedList.Count == 0))
                {
                    MessageBox.Show("There are no items to display!", "No items", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The identifier and the clicked object travel with the form, so the later
                // selection can be tied back to the setting that opened it.
                var interactionForm = new SelectionForm(clickEventArgs.Identifier)
                {
                    StartPosition = FormStartPosition.CenterScreen,
                    HandledObject = clickEventArgs.HandledObject
                };

                // A flat list wins whenever one was built. The grouped dictionary is used only
                // when displayItems is null, which here means the grouped channel case.
                if (displayItems != null)
                {
                    interactionForm.AddOptions(displayItems);
                }
                else
                {
                    interactionForm.AddOptionsWithGroups(managedList);
                }
                // Assigned after the options are added, so it refers to identities already present
                // in the form. It is null for wheel calibration.
                interactionForm.SelectedItemIdentity = currentSettingValue;

                // Casts the sender to Control, so a sender of any other type throws here. topMost:
                // true is passed to the parent lookup.
                var parent = GetParentForCurrentSettings((Control) sender, topMost: true);

                // Describes the form as an input form with no caption. SettingSelected is
                // registered as the callback for when the setting display closes.
                var requestInfo = new SettingDisplayInfo(interactionForm, parent,
                                                         caption: null,
                                                         controlType: ControlTypeEnum.InputForm)
                                       {
                                           SettingClosedCallback = SettingSelected
                                       };

                // Hands the request on for placement and display; the second argument is passed as
                // null.
                SettingControlLocationRequest(requestInfo, null);
            }
        }

        #endregion
    }

}
