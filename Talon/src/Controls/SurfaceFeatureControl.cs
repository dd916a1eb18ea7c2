using System;

using QuadaLor.Core;
using QuadaLor.Language;

namespace Talon.Controls
{
    /// <summary>
    /// Two buttons of the measure panel: set a marker, and place a surface feature. Clicked carries
    /// true for the marker and false for surface features.
    /// </summary>
    public partial class SurfaceFeatureControl : DevExpress.XtraEditors.XtraUserControl
    {
        private IProject Project;

        /// <summary>
        /// True when the marker button was clicked, false for the surface feature button.
        /// </summary>
        public event EventHandler<bool> Clicked;

        /// <summary>
        /// Raised with a message for the user when a click cannot be served.
        /// </summary>
        public event EventHandler<string> ErrorRaised;

        public SurfaceFeatureControl()
        {
            InitializeComponent();
            InitLanguage();
        }

        public DevExpress.Utils.SuperToolTip SuperTip
        {
            get => simpleButtonMarker.SuperTip;
            set => simpleButtonMarker.SuperTip = value;
        }

        /// <summary>
        /// Subscribes to the measure progress; call once per control.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            Project = project;
            arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;
            UpdateUI();
        }

        private void InitLanguage()
        {
            simpleButtonMarker.Text = Resources.SetMarker_Text;
            simpleButtonSurfaceFeature.Text = Resources.SurfaceFeatures_Text;
        }

        private void UpdateUI()
        {
            if (simpleButtonMarker.InvokeRequired)
            {
                simpleButtonMarker.BeginInvoke(new Action(UpdateUI));
                return;
            }
            // A marker belongs to the trace being measured, so it is offered only while measuring.
            simpleButtonMarker.Enabled = Project.ProjectStatus.MeasureOngoing;
        }

        private void SimpleButtonMarker_Click(object sender, EventArgs e)
        {
            Clicked?.Invoke(this, true);
        }

        private void SimpleButtonSurfaceFeature_Click(object sender, EventArgs e)
        {
            if (CoreService.DefinedMapObjects.Count == 0)
            {
                ErrorRaised?.Invoke(this, Resources.M_NoSurfaceFeaturesDefined_Text);
                return;
            }
            Clicked?.Invoke(this, false);
        }

        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            UpdateUI();
        }
    }
}
