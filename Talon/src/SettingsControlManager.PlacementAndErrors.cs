/*
 * Places setting controls inside a host control, or covers the host with a dimmed overlay form and
 * an optional centered selection form. A second call with no display info closes the overlay and
 * reports the chosen item to a callback. ShowTextInput wraps a modal text dialog in that open and
 * close pair. Error texts are kept in a shared dictionary and shown as an "ErrorGroup" in each
 * created settings list, with updates marshalled to each list's UI thread. A channel-configuration
 * handler updates the project and refreshes and persists the related settings, and a helper walks
 * up the control tree to find a parent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Data.Access;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon;
using Talon.Controls;
using Talon.DialogBoxes;

namespace Talon
{
    public static partial class SettingsControlManager
    {
        /// <summary>
        /// Works in two modes. With null display info it tears down the overlay opened by an
        /// earlier InputForm call. Otherwise it shows the control in the way ControlType selects.
        /// The two calls must be paired, because _overlayForm and _overlaySelectionForm are shared
        /// static state.
        /// </summary>
        public static void SettingControlLocationRequest(SettingDisplayInfo displayInfo = null, Action<object, CloseWithObjectEventArgs> settingClosed = null)
        {
            if (displayInfo == null)
            { //Case, where existing setting should close
                
                if(_overlayForm != null)
                {
                    String selectedOption = null;
                    String settingIdentifier = null;
                    object handledObject = null;
                    // The selection is read before the forms are closed and the fields cleared. A
                    // form with a non-null Tag is not read, so no callback fires for it.
                    if(_overlaySelectionForm != null && _overlaySelectionForm.Tag == null)
                    {
                        settingIdentifier = _overlaySelectionForm.Identifier;
                        selectedOption = _overlaySelectionForm.SelectedItemIdentity;
                        handledObject = _overlaySelectionForm.HandledObject;
                    }
                    _overlaySelectionForm?.Close(); //Close the selection form
                    _overlaySelectionForm = null;
                    // The Click handler is detached before Dispose so the static handler no longer
                    // holds on to the disposed overlay.
                    _overlayForm.Click -= OverlayForm_Click;
                    _overlayForm.Dispose();
                    _overlayForm = null;
                    // The callback runs only when a selection form was open and had an item
                    // selected. Closing without a choice reports nothing.
                    if(selectedOption != null && settingClosed != null)
                    {
                        settingClosed(null, new CloseWithObjectEventArgs() { HandledObject = handledObject, 
                            SelectionInfo = new SelectionInfo() { 
                                SettingIdentifier = settingIdentifier, 
                                SelectedItemId = selectedOption}, Result = DialogResult.OK});
                    }
                }
            }
            else
            {
                var settingListControl = displayInfo.ControlToDisplay as SettingContainerListControl;
                settingListControl?.SuspendPainting();
                // Painting of the host is suspended while the new control is attached and is
                // resumed at the end, so the host redraws once with the finished layout.
                Win32.SuspendPainting(displayInfo.ControlWhereToDisplay.Handle);
                switch (displayInfo.ControlType)
                {
                    case ControlTypeEnum.SettingsWithBackButton:
                        var containerControl = new ContainerControlWithBackOk() { BackOption = ContainerControlWithBackOk.BackOptionEnum.WithBackButton, Title = displayInfo.Caption };
                        containerControl.AddControl(displayInfo.ControlToDisplay, null);
                        if (displayInfo.Identifier != null)
                        {
                            containerControl.Identifier = displayInfo.Identifier;
                        }
                        containerControl.Tag = displayInfo.UserData;
                        containerControl.ShowInParent(displayInfo.ControlWhereToDisplay, displayInfo.Caption, true, 3, displayInfo.UseSpecifiedControlWhereToDisplay, displayInfo.SupressDialogResult);
                        if (displayInfo.SettingClosedCallback != null)
                        {
                            // The closing callback is attached after ShowInParent, so it fires
                            // when the container closes later.
                            containerControl.OnClosing += displayInfo.SettingClosedCallback;
                        }
                        break;
                    case ControlTypeEnum.SettingsWithoutBackButton:
                        // No wrapper is created here: the control goes straight into the host's
                        // Controls and is raised to the top of the z-order.
                        displayInfo.ControlWhereToDisplay.Controls.Add(displayInfo.ControlToDisplay);
                        displayInfo.ControlToDisplay.BringToFront();
                        break;
                    case ControlTypeEnum.InputForm:
                        //Create transparent form to overlay the parent
                        var overlayForm = new Form() { StartPosition = FormStartPosition.Manual, FormBorderStyle = FormBorderStyle.None, Opacity = .5 };
                        overlayForm.BackColor = System.Drawing.Color.Black;

                        overlayForm.Size = displayInfo.ControlWhereToDisplay.Size;
                        // A host without a parent is positioned at its own screen location, any other
                        // host through its parent's PointToScreen, so the dimmed form covers the
                        // host on screen.
                        overlayForm.Location = displayInfo.ControlWhereToDisplay.Parent == null
                            ? displayInfo.ControlWhereToDisplay.Location
                            : displayInfo.ControlWhereToDisplay.Parent.PointToScreen(displayInfo.ControlWhereToDisplay.Location);
                        overlayForm.ShowInTaskbar = false;
                        // Stored in the shared field so the closing call (null display info) can
                        // find and dispose it.
                        _overlayForm = overlayForm;
                        _overlayForm.Click += OverlayForm_Click;
                        _overlayForm.Show(displayInfo.ControlWhereToDisplay);
                        //If its a selectionform and no Value pointer is set...
                        if(displayInfo.ControlToDisplay is SelectionForm selForm && selForm.Tag == null)
                        {
                            selForm.TopMost = true;
                            // Centers the selection form on the overlay. For example, an overlay
                            // at Left 100 and Width 800 with a form 300 wide gives x = 100 + 400 -
                            // 150 = 350. y is worked out the same way.
                            selForm.Location = new System.Drawing.Point(_overlayForm.Left + (_overlayForm.Width / 2) - (selForm.Width / 2), _overlayForm.Top + (_overlayForm.Height / 2) - (selForm.Height / 2));
                            selForm.SelectedEvent += SelForm_SelectedEvent;
                            selForm.CallbackWhenClosed = displayInfo.SettingClosedCallback;
                            selForm.Show(displayInfo.ControlWhereToDisplay);
                            _overlaySelectionForm = selForm;
                        }
                        break;
                }

                Win32.ResumePainting(displayInfo.ControlWhereToDisplay.Handle);
                (displayInfo.ControlToDisplay as SettingContainerListControl)?.ResumePainting();
            }
        }

        /// <summary>
        /// Returns null when the title is null or empty or the dialog is not confirmed with OK.
        /// Otherwise it returns the entered text.
        /// </summary>
        public static String ShowTextInput(String title, String currentValue, Control parentControl, bool numericInput)
        {
            String result = null;
            if (!String.IsNullOrEmpty(title))
            {
                var textInputForm = new TextInputForm(title) { TextEntered = currentValue, StartPosition = FormStartPosition.CenterParent };
                if (numericInput)
                {
                    textInputForm.TextInputFormat = TextInputForm.TextInputFormatEnum.Integer;
                }
                // A TextInputForm is not a SelectionForm, so only the dimmed overlay is opened
                // here. The dialog itself is shown modally on the next line.
                SettingControlLocationRequest(new SettingDisplayInfo(textInputForm, parentControl, null, ControlTypeEnum.InputForm), null);
                if (textInputForm.ShowDialog() == DialogResult.OK)
                {
                    result = textInputForm.TextEntered;
                }
                // Removes the overlay after the modal dialog returns. No callback is passed, so
                // nothing is reported.
                SettingControlLocationRequest(null, null);
            }
            return result;
        }

        //If errorText is null or empty, error-info is removed
        public static void SetErrorInfo(ErrorCategoryEnum errorCategory, String error)
        {
            // The dictionary is created lazily on the first call.
            if (_errorsToDisplay == null)
            {
                _errorsToDisplay = new Dictionary<ErrorCategoryEnum, String>();
            }

            if (!String.IsNullOrEmpty(error))
            {
                if (_errorsToDisplay.ContainsKey(ErrorCategoryEnum.ComPort))
                {
                    _errorsToDisplay[ErrorCategoryEnum.ComPort] = error;
                }
                else
                {
                    _errorsToDisplay.Add(ErrorCategoryEnum.ComPort, error);
                }
                // Pushes the stored text to every settings list already created.
                AddErrorInfoToExistingSettings();
            }
            else if (_errorsToDisplay != null && _errorsToDisplay.ContainsKey(ErrorCategoryEnum.ComPort))
            { //Remove this error info...
                _errorsToDisplay.Remove(ErrorCategoryEnum.ComPort);
                // Clearing drops the ErrorGroup from each created settings list.
                foreach (var item in _settingsCreated)
                {
                    item.Value.RemoveGroup("ErrorGroup");
                }
            }
        }

        private static void AddErrorInfoToExistingSettings()
        {
            if (_errorsToDisplay != null && _errorsToDisplay.Count > 0)
            {
                String errorsAsText = null;
                // Each pass overwrites the text, so only the last enumerated entry is shown. With
                // a single entry that entry is the whole message.
                foreach (var item in _errorsToDisplay)
                {
                    errorsAsText = item.Value;
                }

                var errorIcon = DevExpress.Images.ImageResourceCache.Default.GetImage(Constants.IconError);
                foreach (var item in _settingsCreated)
                {
                    AddErrorInfoToGroup(item.Value, errorsAsText, errorIcon);
                }
            }
        }

        private static void AddErrorInfoToGroup(SettingContainerListControl group, String errorText, System.Drawing.Image errorIcon)
        {
            // A call from a non-UI thread re-queues itself on the list's thread with BeginInvoke
            // and returns at once. The group is then built or updated later on that thread.
            if (group.InvokeRequired)
            {
                group.BeginInvoke(new Action(() => AddErrorInfoToGroup(group, errorText, errorIcon)));
            }
            else
            {
                var errorGroup = group.FindSettingGroup("ErrorGroup");
                // The first error builds the group with one red "ErrorInfo" setting. Later errors
                // only replace that setting's value, so the group is never duplicated.
                if (errorGroup == null)
                {
                    errorGroup = new BaseSettingsContainerControl(SettingsControlManager.Project, (BaseSettingControl)null) { Title = Resources.ErrorsDetected_Text };
                    var errorInfoSetting = new BaseSettingControl("ErrorInfo", Resources.Errors_Text, errorText, null, null) { Icon = errorIcon, BackColor = System.Drawing.Color.Red, Name = "ErrorInfo" };
                    errorGroup.AddSetting(errorInfoSetting, null);
                    group.AddSettings(errorGroup, "ErrorGroup");
                }
                else
                {
                    var errorInfoSetting = errorGroup.FindSetting("ErrorInfo");
                    errorInfoSetting.CurrentValue = errorText;
                }
            }
        }

        private static void ChannelConfigSelected(IChannelConfigurationForArray e)
        {
            if (e != null)
            {
                // The old receiver id is captured before the new configuration replaces it. It is
                // 0 when no configuration was set.
                var currentReceiverId = (UInt32)(Project.ChannelConfiguration != null ? Project.ChannelConfiguration.ReceiverId : 0);
                Project.ChannelConfiguration = e;
                //See if the udpate of wheel distance and samples are necessary...
                if (e.ReceiverId != currentReceiverId && !Project.DoesAnySwathExist && Project.ChannelConfiguration != null)
                {
                    var sampleDistanceInfo = CoreService.GetDefaultSamplesAndPointDistanceForRaptorSystemType(Project.ChannelConfiguration.ReceiverId);
                    if (sampleDistanceInfo != null)
                    {
                        Project.Samples = sampleDistanceInfo.Samples;
                        Project.TriggerDistanceInMetersForWheel = sampleDistanceInfo.PointDistance;
                    }
                }

                // The ProjectSettings entry must already exist in _settingsCreated, because the
                // indexer is used without a check.
                var settingControl = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("ProjectChannel");
                if (settingControl != null)
                {
                    String newValue = GetSettingValueAsText("ProjectChannel");
                    settingControl.CurrentValue = newValue;
                    if (Project.ChannelConfiguration != null)
                    {
                        Project.CheckAndWriteProjectSettings();
                        // The chosen configuration id is saved to user settings, so it is the last
                        // selection remembered across runs.
                        Properties.Settings.Default.LastSelectedChannelConfiguration = Project.ChannelConfiguration.Id;
                        Properties.Settings.Default.Save();
                    }
                }

                settingControl = _settingsCreated[SettingsTypeEnum.ProjectSettings].FindSetting("AcquireOverviewSetting");
                if(settingControl != null)
                {
                    settingControl.CurrentValue = GetSettingValueAsText("AcquireOverviewSetting");
                    settingControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Starts at the setting's parent. With topMost it climbs until a control has no parent and
        /// returns that root. Otherwise it climbs through setting controls, and through a
        /// TablePanel inside an XtraScrollableControl. At the first other control it returns that
        /// control's parent. If the chain runs out first, it returns the last control reached. A
        /// setting with no parent yields null.
        /// </summary>
        private static Control GetParentForCurrentSettings(Control setting, bool topMost = false)
        {
            Control setting1 = setting.Parent;
            Control control = setting1;

            while (control != null)
            {
                control = setting1.Parent;
                if (!topMost)
                {
                    if (setting1 is BaseSettingControl || setting1 is SettingContainerListControl || setting1 is BaseSettingsContainerControl)
                    {
                        control = setting1.Parent;
                    }
                    else if (setting1 is DevExpress.Utils.Layout.TablePanel && setting1.Parent != null && setting1.Parent is DevExpress.XtraEditors.XtraScrollableControl)
                    { //In case of CalibrationSettings, the first Parent is TablePanel (has no size)
                        control = setting1.Parent;
                    }
                    else
                    {
                        // The value returned is the parent of the first control that is not a
                        // setting type, not that control itself.
                        return control;
                    }

                    if (control != null)
                    {
                        setting1 = control;
                    }
                }
                else
                {
                    if (control != null)
                    {
                        setting1 = control;
                    }
                }
            }

            return setting1;
        }
    }
}
