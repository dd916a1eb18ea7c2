/*
 * Shows a setting title above an on/off switch and reports each toggle through ValueChanged as a
 * bool value, along with the current project. LoadData stores the project, marks loading done and
 * refreshes the title; the Load event refreshes only if LoadData has not already run.
 */
using System;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Language;

namespace Talon.Controls {
  /// <summary>
  /// User control that shows a setting title and the ability to turn it on or off
  /// </summary>
  public partial class SettingWithOnOffControl : XtraUserControl, ISettingComponent {
    #region Constructors
    public SettingWithOnOffControl(IProject project = null, SettingTypeEnum type = SettingTypeEnum.ForDesign, bool switchOn = false) {
      InitializeComponent();

      toggleSwitch1.LookAndFeel.UseDefaultLookAndFeel = false;
      toggleSwitch1.IsOn = switchOn;

      Project = project;
      SettingType = type;
    }
    #endregion Constructors
    #region Fields
    /// <summary>
    /// This is a plain delegate field rather than an event, so assigning it with = replaces any
    /// earlier subscribers.
    /// </summary>
    public EventHandler<BaseSettingControl.NewValueEventArgs<bool>> ValueChanged;
    private bool loadComplete;
    private IProject Project;
    private readonly SettingTypeEnum SettingType;
    #endregion Fields

    #region Enums
    public enum SettingTypeEnum {
      ForDesign,
      AdvancedSerialCommunicationSettings
    }
    #endregion Enums

    #region Properties
    public bool SwitchState {
      get { return toggleSwitch1.IsOn; }
      set { toggleSwitch1.IsOn = value; }
    }
    #endregion Properties
    #region Methods
    public void CleanUp() { }
    public void InvalidateControl() { }
    public void LoadData(IProject project) {
      Project = project;

      loadComplete = true;
      RefreshData();
    }
    public void RefreshData() {
      // For ForDesign the title is left as the designer text, or whatever a caller has set.
      if(SettingType == SettingTypeEnum.AdvancedSerialCommunicationSettings) {
        labelControlTitle.Text = Resources.Advanced_Text;
      }
    }

    protected override void OnHandleDestroyed(EventArgs e) {
      base.OnHandleDestroyed(e);
    }

    #region EventHandlers
    private void SettingWithUpDownControl_Load(object sender, EventArgs e) {
      if(loadComplete == false) {
        loadComplete = true;
        RefreshData();
      }
    }
    private void ToggleSwitch1_Toggled(object sender, EventArgs e) {
      // Project may still be null if the control was built with default arguments and LoadData has
      // not run yet.
      ValueChanged?.Invoke(this, new BaseSettingControl.NewValueEventArgs<bool>(Project, null, null, toggleSwitch1.IsOn));
    }
    #endregion EventHandlers
    #endregion methods
  }
}
