/*
 * Keeps an editable list of surface feature definitions. LoadData drops repeated feature codes and
 * builds a settings list that fills the area below the button bar. The list reports the picked
 * item through SurfaceFeatureSelected into _surfaceFeatureBeingHandled, which the delete button
 * then removes. Adding a feature appends it and opens its settings page; closing that page
 * rebuilds the list. GetMapObjectDefinitions and SaveData read the same list, so LoadData must run
 * before either.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuadaLor.Core;
using QuadaLor.Language;
using DevExpress.XtraEditors;

namespace Talon.Controls
{
    public partial class SurfaceFeaturesControl : UserControl
    {
        private enum ModeEnum
        {
            List,
            Object
        }

        private List<MapObjectDefinition> _surfaceFeatureList;
        private MapObjectDefinition _surfaceFeatureBeingHandled;
        private const int MapObjectDefinitionLevel = 0;
        private const int MapObjectLevel = 1;

        public SurfaceFeaturesControl()
        {
            InitializeComponent();
        }

        public void LoadData(
            List<MapObjectDefinition> definedMapObjects,
            MapObjectList mapObjects)
        {
            // Keeps the first definition for each code in its original order, e.g. codes A, B, A
            // become A (the first one), B.
            definedMapObjects = definedMapObjects.GroupBy(o => o.FeatureCode).Select(o => o.First())
                .ToList();

            _surfaceFeatureList = definedMapObjects;
            CreateSettingsForSurfaceFeatureList();
            // These handlers are attached after the first list control is added, so that first add
            // does not enable delete.
            this.ControlAdded += SurfaceFeaturesControl_ControlAdded;
            this.ControlRemoved += SurfaceFeaturesControl_ControlRemoved;
        }

        /// <summary>
        /// A rebuild adds the new list before it removes the old one, so this handler runs last:
        /// after any rebuild the selection is cleared and delete is disabled.
        /// </summary>
        private void SurfaceFeaturesControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            _surfaceFeatureBeingHandled = null;
            simpleButtonDelete.Enabled = false;
            panelControlButtons.Invalidate();
        }

        /// <summary>
        /// Any child control added here enables delete, whatever it holds.
        /// </summary>
        private void SurfaceFeaturesControl_ControlAdded(object sender, ControlEventArgs e)
        {
            simpleButtonDelete.Enabled = true;
            panelControlButtons.Invalidate();
        }

        /// <summary>
        /// Clears the NewFeature flag on every entry and hands back the list field itself, not a
        /// copy.
        /// </summary>
        public List<MapObjectDefinition> GetMapObjectDefinitions()
        {
            _surfaceFeatureList.ForEach(o =>
            {
                o.NewFeature = false;
            });
            return _surfaceFeatureList;
        }

        /// <summary>
        /// Only checks for repeated codes and changes nothing, e.g. codes A, B, A give the message
        /// text followed by ":A". It returns true exactly when no error was set.
        /// </summary>
        public bool SaveData(out string error)
        {
            error = null;

            if (_surfaceFeatureList.Select(o=>o.FeatureCode).Distinct().Count() != _surfaceFeatureList.Count())
            {
                error = Resources.M_DuplicateSurfaceFeatureCodes_Text + ":" + string.Join(",",
                            _surfaceFeatureList.GroupBy(o => o.FeatureCode).Where(o => o.Count() >1).Select(
                                o => o.Key).ToList());
            }
            return string.IsNullOrEmpty(error);
        }

      
        /// <summary>
        /// The search looks at direct children only. The new control is added before the old one is
        /// removed, which drives the ControlAdded and ControlRemoved handlers in that order.
        /// </summary>
        private void CreateSettingsForSurfaceFeatureList()
        {
            var lastFeatureListControl = this.Controls.Find("SurfaceFeatureList", false);
            var c = SettingsControlManager.CreateSettings(new SettingsControlManager.SettingsData(){
                Clear = true,
                SettingObject = _surfaceFeatureList,
                SettingType =SettingsTypeEnum.SurfaceFeatures,
                ShowErrors = false, SelectionCallback = SurfaceFeatureSelected
            }, Width, null, null);
            c.Name = "SurfaceFeatureList";
            c.Dock = DockStyle.Fill;
            Controls.Add(c);
            if (lastFeatureListControl.Length > 0)
            {
                Controls.Remove(lastFeatureListControl[0]);
            }
            // Moving the fill-docked list to the front makes it dock last, so it takes only the
            // space left below the top button panel.
            c.BringToFront();
        }

        private void SurfaceFeatureSelected(object surfaceFeature)
        {
            // The cast throws if the list passes anything other than a MapObjectDefinition.
            _surfaceFeatureBeingHandled = (MapObjectDefinition)surfaceFeature;
        }

        private void SimpleButtonAddNewFeature_Click(object sender, EventArgs e)
        {
            var newFeature = new MapObjectDefinition("Object", MapObjectTypeEnum.Point)
            {
                ObjectColor = Color.Blue,
                NewFeature = true
            };
            // The feature joins the list before its page opens, so it stays even if the page is
            // closed without edits.
            _surfaceFeatureList.Add(newFeature);
            var c = SettingsControlManager.CreateSettings(
                new SettingsControlManager.SettingsData()
                {
                    Clear = true, SettingObject = newFeature, Option = MapObjectDefinitionLevel,
                    SettingType = SettingsTypeEnum.SurfaceFeature
                }, Width
                , null, null);
            var mapSettingCasualInfo = new SettingsControlManager.SettingDisplayInfo(c, this, Resources.NewSurfaceFeature_Text, SettingsControlManager.ControlTypeEnum.SettingsWithBackButton
                )
            {
                SettingClosedCallback = NewFeatureSettingClosed,
                SupressDialogResult = true,
                UseSpecifiedControlWhereToDisplay = true
            };
            // The page is asked to show inside this control, and its close callback rebuilds the
            // list.
            SettingsControlManager.SettingControlLocationRequest(mapSettingCasualInfo, null);
            // Marks the new feature as the delete target until the next rebuild clears it.
            _surfaceFeatureBeingHandled = newFeature;
        }

        private void RemoveToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void SurfaceFeaturesControl_Load(object sender, EventArgs e)
        {

        }


        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        [System.Runtime.InteropServices.DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr SetFocus(HandleRef hWnd);
        private void SimpleButtonCharacterMap_Click(object sender, EventArgs e)
        {
            try
            {
                string procName = "charmap";

                // Matches a running process by exact name, without the ".exe" suffix.
                Process p1 = Process.GetProcesses().FirstOrDefault(o => o.ProcessName == procName);

                if (p1 != null)
                {
                    // Win32 value 9 restores a minimized window before it is switched to.
                    ShowWindow(p1.MainWindowHandle, 9);
                    SwitchToThisWindow(p1.MainWindowHandle, true);
                    
                    SetFocus(new HandleRef(null, p1.MainWindowHandle));
                }
                else
                {
                    Process.Start("charmap.exe");
                }
            }
            catch (Win32Exception)
            {
            }
        }

        private void simpleButtonDelete_Click(object sender, EventArgs e)
        {
            if (XtraMessageBox.Show(Resources.M_DoYouWantToDeleteItem_Text, Resources.DeleteFeature_Text,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Removes the item from this control's list only; the shared definitions are
                // handled below.
                _surfaceFeatureList.Remove(_surfaceFeatureBeingHandled);
                // For a feature that is not new, also drops the first matching code from the shared
                // definitions at once, before any save.
                var mapSurfaceFeature =
                    CoreService
                        .DefinedMapObjects
                        .FirstOrDefault(o =>
                            o.FeatureCode ==
                            _surfaceFeatureBeingHandled.FeatureCode);
                if (mapSurfaceFeature != null && !_surfaceFeatureBeingHandled.NewFeature)
                {
                    CoreService.DefinedMapObjects.Remove(mapSurfaceFeature);
                }
                // The rebuild also clears the selection and disables delete through
                // ControlRemoved.
                CreateSettingsForSurfaceFeatureList();
            }
        }

        private void NewFeatureSettingClosed(object obj, CloseWithObjectEventArgs args)
        {
            // Rebuilds the list so the feature added earlier appears with its edited settings.
            CreateSettingsForSurfaceFeatureList();
        }
    }
}
