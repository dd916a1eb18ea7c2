/*
 * Shows a read-only summary of a ProjectInfo's settings in the value labels laid out by
 * InitializeComponent. LoadData stores the project, subscribes to its PropertyChangedEvent and
 * renders once at once, and RefreshContent renders again on demand. Every render goes through one
 * handler, which ignores the property name, rewrites all value labels and first moves itself to
 * the UI thread when needed. LoadData must run before RefreshContent, because the handler reads
 * the stored Project without checking it for null.
 */
using RaptorData;
using System;
using System.Windows.Forms;
using QuadaLor.Core;

namespace Talon.Controls
{
    /// <summary>
    /// Project overview control. Holds information about the current project
    /// </summary>
    public partial class ProjectOverview : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Project of interest
        /// </summary>
        private ProjectInfo Project;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectOverview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load data in project
        /// </summary>
        /// <param name="projectInfo">Project holding data</param>
        public void LoadData(ProjectInfo projectInfo)
        {
            // The field is set before subscribing and rendering, because the handler reads the
            // project only from this field and not from its argument.
            this.Project = projectInfo;
            projectInfo.PropertyChangedEvent += ProjectInfo_PropertyChangedEvent;
            // Passing null triggers an immediate full render, since the handler never looks at the
            // property name.
            this.ProjectInfo_PropertyChangedEvent(null);
        }

        /// <summary>
        /// Refresh the project content
        /// </summary>
        public void RefreshContent()
        {
            this.ProjectInfo_PropertyChangedEvent(null);
        }
        
        /// <summary>
        /// Called when a project info property changes
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        private void ProjectInfo_PropertyChangedEvent(string propertyName)
        {
            // The project may raise its event off the UI thread, and all labels share this
            // control's thread, so checking one label decides whether to marshal.
            if (this.labelControlBitMode.InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread without waiting, and the
                // return stops the labels being touched from the wrong thread.
                this.labelControlBitMode.BeginInvoke((Action)delegate { ProjectInfo_PropertyChangedEvent(propertyName); });
                return;
            }

            // A null project name is shown as "--Nothing--".
            this.labelControlProjectNameValue.Text = this.Project.Name ?? "--Nothing--";
            this.labelControlSamplesValue.Text = this.Project.Samples.ToString();
            this.labelControlBitModeValue.Text = this.Project.BitMode.ToString();

            // A trigger type not listed below leaves both labels with their previous text, which
            // starts as "-".
            switch (this.Project.TriggerSourceType)
            {
                case TriggerSourceEnum.Wheel:
                    // With no wheel configuration attached, this shows e.g. "Wheel (None)".
                    this.labelControlTriggerSourceValue.Text = $"{this.Project.TriggerSourceType.ToString()} ({(this.Project.WheelConfiguration is null ? "None" : this.Project.WheelConfiguration.Name)})";
                    // The stored meter distance is converted to the configured unit system and
                    // shown with three decimals and the unit suffix.
                    this.labelControlTriggerIntervalValue.Text = $"{Utility.ConvertToMeterOrInchFromMeters(Constants.UnitSystem, this.Project.TriggerDistanceInMetersForWheel):F3}{Constants.DistanceUnitStringMeterOrInch}";
                    break;

                case TriggerSourceEnum.Time:
                    this.labelControlTriggerSourceValue.Text = this.Project.TriggerSourceType.ToString();
                    // A time interval of 0.5 appears as "0.5s".
                    this.labelControlTriggerIntervalValue.Text = $"{this.Project.TriggerIntervalTime}{"s"}";
                    break;

                case TriggerSourceEnum.Manual:
                    this.labelControlTriggerSourceValue.Text = QuadaLor.Language.Resources.ManualTrid_Text;
                    this.labelControlTriggerIntervalValue.Text = "-";
                    break;
            }

            // A positioning value not listed below leaves the previous text in place.
            switch (this.Project.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    this.labelControlPositioningSystemValue.Text = "GPS";
                    break;

                case PositioningSystemEnum.None:
                    this.labelControlPositioningSystemValue.Text = "None";
                    break;

                case PositioningSystemEnum.TotalStation:
                    this.labelControlPositioningSystemValue.Text = "Total station";
                    break;
            }
        }

        /// <summary>
        /// Called when user clicks the "edit position" picture edit 
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">Event arguments</param>
        private void PictureEdit1_Click(object sender, EventArgs e)
        {
            // Only shows a modal message with fixed text, and no project data is changed.
            MessageBox.Show("Edit position");
        }
    }
}
