/*
 * Edits a list of total station reference points in a grid and checks it before it is stored.
 * LoadData copies the points of a setup into a binding list that feeds the grid. A click in the ID
 * column prompts for an ID, and adds a row when the new-item row is hit. A click on the acquire
 * column or its button opens a wait dialog, and the position it receives fills the point's X, Y
 * and Z. SaveData then validates the edited list and, when it passes, replaces
 * TotalStationSetupConfiguration with a setup built from it, so LoadData must run before any
 * editing or saving.
 */
using CommonControls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Language;
using RaptorData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talon.DialogBoxes;

namespace Talon.Controls
{
    public class TotalStationSetupControl : BaseControlForProjectData
    {
        /// <summary>
        /// Set by LoadData to the given setup, or to a new empty one, and replaced by SaveData only
        /// when validation passes.
        /// </summary>
        public ITotalStationSetup TotalStationSetupConfiguration;
        /// <summary>
        /// Grid data source built in LoadData; every handler indexes it by row, so it is null until
        /// LoadData has run.
        /// </summary>
        BindingList<TotalStationReferencePoint> TotalStationSetupInfo;

        /// <summary>
        /// One editor shared by every cell of the acquire column; CustomRowCellEdit swaps its image
        /// by row height and its ButtonClick starts an acquisition.
        /// </summary>
        readonly RepositoryItemButtonEdit aqcuirePositionButton;
        /// <summary>
        /// Created on the first acquisition and reused afterwards, restarted instead of rebuilt.
        /// </summary>
        TotalStationWaitForm waitForm;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControlTop;
        private DevExpress.XtraEditors.LabelControl labelControlInformation;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraGrid.GridControl gridControlTieInPoints;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnID;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnX;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnY;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnZ;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAqcuire;
        private DevExpress.XtraEditors.LabelControl labelControlExistingTotalStationSetups;

        public TotalStationSetupControl() : base()
        {
            InitializeComponent();
            InitLanguage();

            // The text box is disabled so the cell acts only as a button.
            aqcuirePositionButton = new RepositoryItemButtonEdit()
            {
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor
            };

            aqcuirePositionButton.Buttons.Clear();
            aqcuirePositionButton.Buttons.Add(new EditorButton()
            {
                ImageOptions = { Image = Properties.Resources.geopoint_32x32 },
                Caption = Resources.Acquire_Text,
            });
            // Glyph is one of the two button kinds that Actions_ButtonClick reacts to.
            aqcuirePositionButton.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            aqcuirePositionButton.ButtonClick += Actions_ButtonClick;

            // Shows the acquire button in every row, not only in the focused cell.
            gridView1.OptionsView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
        }

        public void LoadData(IProject project, ITotalStationSetup totalStationSetup, int totalStationSetupIndex)
        {
            Project = project;

            // A null setup yields an empty grid rather than an exception.
            if (totalStationSetup == null)
            {
                totalStationSetup = new TotalStationSetup();
            }

            TotalStationSetupConfiguration = totalStationSetup;
            // Cast needs every point in the setup to be a TotalStationReferencePoint; any other
            // implementation makes ToList throw InvalidCastException.
            TotalStationSetupInfo = new BindingList<TotalStationReferencePoint>(totalStationSetup.Cast<TotalStationReferencePoint>().ToList());
            gridControlTieInPoints.DataSource = TotalStationSetupInfo;
            // The format receives both the one-based and the zero-based index, e.g. index 2 passes
            // 3 and 2; the resource text decides which one is shown.
            labelControlExistingTotalStationSetups.Text = string.Format(Resources.ExistingTotalStationSetup_String, totalStationSetupIndex + 1, totalStationSetupIndex);
        }

        public bool SaveData(out string error)
        {
            error = null;

            // Runs the checks as numbered steps: i = 0 and 1 each run one check, and any other
            // value sets i to -1. The increment keeps -1 at -1, so the condition then ends the
            // loop. The loop also stops as soon as a step sets error, so only the first failure is
            // reported.
            for (int i = 0; i != -1 && string.IsNullOrEmpty(error); i = i == -1 ? -1 : i + 1)
                switch (i)
                {
                    case 0:
                        // Reject if not all IDs are unique.
                        if (TotalStationSetupInfo.Select(o => o.ID).Distinct().Count() != TotalStationSetupInfo.Count)
                        {
                            error = Resources.M_NotAllIdAreUniqueForReferencePoints_Text;
                        }
                        break;
                    // Runs after the uniqueness check; an empty list or a single point passes case
                    // 0 and is rejected here.
                    case 1:
                        // We need to have at lest two ref.points
                        if (TotalStationSetupInfo.Count < 2)
                        {
                            error = Resources.M_ThereNeedToBeAtLeastTwoReferencePoints_Text;
                        }
                        break;
                    default:
                        i = -1;
                        break;
                }

            // The grid edits a copy; the setup the form saves and checks is the edited points.
            if (string.IsNullOrEmpty(error))
                TotalStationSetupConfiguration = new TotalStationSetup(TotalStationSetupInfo.Cast<ITotalStationReferencePoint>().ToList());

            // True only when both checks passed and the configuration was replaced.
            return string.IsNullOrEmpty(error);
        }

        void InitLanguage()
        {
            labelControlTitle.Text = Resources.TotalStationSetup_Text;
            labelControlInformation.Text = Resources.TotalStationSetupInfo_Text;
        }

        private void PerformAction(ITotalStationReferencePoint refPoint)
        {
            if (waitForm == null)
            {
                // Configuration uses a predefined tagID
                waitForm = new TotalStationWaitForm(Project, Constants.TimeoutWaitForPosition / 1000);
            }
            else
            {
                // A reused dialog is restarted before it is shown again.
                waitForm.Restart();
            }

            // Any result other than OK leaves the point unchanged.
            if (waitForm.ShowDialog() == DialogResult.OK)
            {
                // We store the received X and Y as Longitude and Latitude info!
                refPoint.X = waitForm.ReceivedTotalStationData.Longitude;
                refPoint.Y = waitForm.ReceivedTotalStationData.Latitude;
                refPoint.Z = waitForm.ReceivedTotalStationData.Altitude;

                // No recalc is made around here since we are adding the reference point setup to the project
                // If calibration is not set yet the Recalc is performed when the reference points are added to the project.
                TotalStationSetupInfo.ResetBindings();
            }
        }

        /// <summary>
        /// Handles plain clicks on the grid, needed because the view is not editable. The ID column
        /// (AbsoluteIndex 0) prompts for an ID, and the acquire column (AbsoluteIndex 4) starts an
        /// acquisition. These indexes follow the order in which InitializeComponent adds the
        /// columns.
        /// </summary>
        private void GridControlTieInPoints_Click(object sender, EventArgs e)
        {
            // Cast the sender object to the GridControl class.
            GridControl grid = sender as GridControl;

            // We need a relative position of the mouse over the GridView/GridControl client area. To achieve this, we
            // start by calling the Control.MousePosition property to retrieve the mouse pointer coordinates, relative 
            // to the upper left corner of the screen.
            Point pt = new Point(Control.MousePosition.X, Control.MousePosition.Y);
            // Pass the obtained point struct to Control.PointToClient to convert it to coordinates relative to the top
            // left corner of grid's client area.
            pt = grid.PointToClient(pt);

            // Call GridView.CalcHitInfo and pass the mouse cursor's coordinates to it. This method will return an 
            // object with information on the grid element located at the specified point. 
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hi = this.gridView1.CalcHitInfo(pt);

            // We only want to focus on a specific column of the selected row so let's see if we have hit one.
            if (hi.InRow && hi.Column != null)
            {
                GridColumn column = hi.Column;

                if (column.AbsoluteIndex == 0)
                {
                    string newItemName = SettingsControlManager.ShowTextInput(Resources.EnterIdForReferencePoint_Text, null, this, true);
                    // A null reply leaves the row as it was.
                    if (newItemName != null)
                    {
                        // A click on the new-item row first appends an empty point; then the
                        // handle of that last list item is used, so the ID lands on the new row.
                        if (hi.RowHandle == GridControl.NewItemRowHandle)
                        {
                            TotalStationReferencePoint totalStationSetupItem = new TotalStationReferencePoint();
                            TotalStationSetupInfo.Add(totalStationSetupItem);
                            hi.RowHandle = gridView1.GetRowHandle(TotalStationSetupInfo.Count - 1);
                        }
                        gridView1.SetRowCellValue(hi.RowHandle, hi.Column.FieldName, newItemName);
                    }
                }
                else if (column.AbsoluteIndex == 4)
                {
                    // && binds tighter than ||, so the action runs when the focused row is either
                    // the new-item row or an existing row in range. The focused row is used here,
                    // not the clicked one.
                    if (gridView1.FocusedRowHandle < 0 && GridControl.NewItemRowHandle == gridView1.FocusedRowHandle || gridView1.FocusedRowHandle < TotalStationSetupInfo.Count && gridView1.FocusedRowHandle >= 0)
                    {
                        // The new-item row maps to the last point, e.g. row 2 when there are three
                        // points. With no points this gives -1, and the message asks for an ID
                        // first, because a point is only created once an ID is entered.
                        int row = gridView1.FocusedRowHandle < 0 ? TotalStationSetupInfo.Count - 1 : gridView1.FocusedRowHandle;
                        if (row >= 0)
                        {
                            ITotalStationReferencePoint totalStationSetupItem = TotalStationSetupInfo[row];

                            PerformAction(totalStationSetupItem);
                        }
                        else
                        {
                            XtraMessageBox.Show(Resources.M_AssignIdBeforeAcquirePosition_Text, Resources.AssignId_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }

            }
            // Focus returns to the grid after any prompt or dialog.
            gridView1.Focus();
        }

        /// <summary>
        /// Runs for the buttons of the acquire editor; only the Glyph and Up kinds act, with the
        /// same row rules as the grid click handler.
        /// </summary>
        private void Actions_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Extra log
            if ((Talon.MainForm._debugLogLevel & DebugLoggingLevelsEnum.UIevents) != 0)
            {
                // Written only when the UI events bit is set in the debug level flags.
                Logger.WriteLog(LogLevelEnum.Info, $"TS setup form. Button clicked. Kind={e.Button.Kind}, Row handle:{gridView1.FocusedRowHandle}");
            }

            if (e.Button.Kind == ButtonPredefines.Glyph || e.Button.Kind == ButtonPredefines.Up)
            {
                if (gridView1.FocusedRowHandle < 0 && GridControl.NewItemRowHandle == gridView1.FocusedRowHandle || gridView1.FocusedRowHandle < TotalStationSetupInfo.Count && gridView1.FocusedRowHandle >= 0)
                {
                    // The new-item row maps to the last point; an empty list gives -1.
                    int row = gridView1.FocusedRowHandle < 0 ? TotalStationSetupInfo.Count - 1 : gridView1.FocusedRowHandle;
                    if (row >= 0)
                    {
                        ITotalStationReferencePoint totalStationSetupItem = TotalStationSetupInfo[row];
                        PerformAction(totalStationSetupItem);
                    }
                    else
                    {
                        XtraMessageBox.Show("Assign a Ref.point ID before aquiring a position!", "Assign ID", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        private void GridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Other columns keep their default editor.
            if (e.Column.FieldName != ("Aqcuire"))
            {
                return;
            }

            // Rows taller than 40 pixels get the 32x32 image and all others the 16x16 one. The
            // image is set on the shared item, so it applies to every cell using it.
            if (gridView1.RowHeight > 40)
            {
                aqcuirePositionButton.Buttons[0].ImageOptions.Image = Properties.Resources.geopoint_32x32;
            }
            else
            {
                aqcuirePositionButton.Buttons[0].ImageOptions.Image = Properties.Resources.geopoint_16x16;
            }
            e.RepositoryItem = aqcuirePositionButton;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the grid fills the space between a top panel holding the title and
        /// help text and a bottom label for the setup ID. The view is read-only but has an add row
        /// at the bottom, which the click handlers use to create points.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TotalStationSetupControl));
            this.panelControlTop = new DevExpress.XtraEditors.PanelControl();
            this.labelControlInformation = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.gridControlTieInPoints = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnX = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnZ = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnAqcuire = new DevExpress.XtraGrid.Columns.GridColumn();
            this.labelControlExistingTotalStationSetups = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).BeginInit();
            this.panelControlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTieInPoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlTop
            // 
            this.panelControlTop.Controls.Add(this.labelControlInformation);
            this.panelControlTop.Controls.Add(this.labelControlTitle);
            this.panelControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTop.Location = new System.Drawing.Point(0, 0);
            this.panelControlTop.Name = "panelControlTop";
            this.panelControlTop.Size = new System.Drawing.Size(390, 61);
            this.panelControlTop.TabIndex = 0;
            // 
            // labelControlInformation
            // 
            this.labelControlInformation.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlInformation.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelControlInformation.Location = new System.Drawing.Point(2, 14);
            this.labelControlInformation.Name = "labelControlInformation";
            this.labelControlInformation.Padding = new System.Windows.Forms.Padding(3);
            this.labelControlInformation.Size = new System.Drawing.Size(386, 45);
            this.labelControlInformation.TabIndex = 1;
            this.labelControlInformation.Text = resources.GetString("labelControlInformation.Text");
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.Location = new System.Drawing.Point(4, 4);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(155, 19);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Total station setup";
            // 
            // gridControlTieInPoints
            // 
            this.gridControlTieInPoints.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlTieInPoints.Location = new System.Drawing.Point(0, 61);
            this.gridControlTieInPoints.MainView = this.gridView1;
            this.gridControlTieInPoints.MinimumSize = new System.Drawing.Size(0, 102);
            this.gridControlTieInPoints.Name = "gridControlTieInPoints";
            this.gridControlTieInPoints.Size = new System.Drawing.Size(390, 149);
            this.gridControlTieInPoints.TabIndex = 1;
            this.gridControlTieInPoints.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridControlTieInPoints.Click += new System.EventHandler(this.GridControlTieInPoints_Click);
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Row.FontSizeDelta = 2;
            this.gridView1.Appearance.Row.Options.UseFont = true;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnID,
            this.gridColumnX,
            this.gridColumnY,
            this.gridColumnZ,
            this.gridColumnAqcuire});
            this.gridView1.FixedLineWidth = 4;
            this.gridView1.GridControl = this.gridControlTieInPoints;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.GridView1_CustomRowCellEdit);
            // 
            // gridColumnID
            // 
            this.gridColumnID.Caption = "Ref.point ID";
            this.gridColumnID.FieldName = "ID";
            this.gridColumnID.Name = "gridColumnID";
            this.gridColumnID.Visible = true;
            this.gridColumnID.VisibleIndex = 0;
            // 
            // gridColumnX
            // 
            this.gridColumnX.Caption = "X";
            this.gridColumnX.FieldName = "X";
            this.gridColumnX.Name = "gridColumnX";
            this.gridColumnX.Visible = true;
            this.gridColumnX.VisibleIndex = 1;
            // 
            // gridColumnY
            // 
            this.gridColumnY.Caption = "Y";
            this.gridColumnY.FieldName = "Y";
            this.gridColumnY.Name = "gridColumnY";
            this.gridColumnY.Visible = true;
            this.gridColumnY.VisibleIndex = 2;
            // 
            // gridColumnZ
            // 
            this.gridColumnZ.Caption = "Z";
            this.gridColumnZ.FieldName = "Z";
            this.gridColumnZ.Name = "gridColumnZ";
            this.gridColumnZ.Visible = true;
            this.gridColumnZ.VisibleIndex = 3;
            // 
            // gridColumnAqcuire
            // 
            this.gridColumnAqcuire.Caption = "Aqcuire";
            this.gridColumnAqcuire.FieldName = "Aqcuire";
            this.gridColumnAqcuire.Name = "gridColumnAqcuire";
            this.gridColumnAqcuire.Visible = true;
            this.gridColumnAqcuire.VisibleIndex = 4;
            // 
            // labelControlExistingTotalStationSetups
            // 
            this.labelControlExistingTotalStationSetups.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlExistingTotalStationSetups.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelControlExistingTotalStationSetups.Location = new System.Drawing.Point(0, 210);
            this.labelControlExistingTotalStationSetups.Name = "labelControlExistingTotalStationSetups";
            this.labelControlExistingTotalStationSetups.Padding = new System.Windows.Forms.Padding(3);
            this.labelControlExistingTotalStationSetups.Size = new System.Drawing.Size(390, 19);
            this.labelControlExistingTotalStationSetups.TabIndex = 2;
            this.labelControlExistingTotalStationSetups.Text = "This total station setup ID:";
            // 
            // TotalStationSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControlTieInPoints);
            this.Controls.Add(this.panelControlTop);
            this.Controls.Add(this.labelControlExistingTotalStationSetups);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "TotalStationSetupControl";
            this.Size = new System.Drawing.Size(390, 229);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).EndInit();
            this.panelControlTop.ResumeLayout(false);
            this.panelControlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTieInPoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
