/*
 * Records new surface objects on a map from live positioning fixes, as a single point or as a
 * polyline. A click on the acquire button starts a five-second countdown on a System.Timers.Timer
 * and switches to AcquirePosition. PositioningDataReceivedEvent, fed by the positioning service
 * registered in SubscribeEvents, turns each fix into a vertex of MapObjectBeingAdded and draws it
 * through IMapProvider. A point finishes at its first fix and a line finishes when the user
 * presses Stop; both then go through SetMode(ObjectCompleted), which proposes a numbered name,
 * opens NewMapObjectForm and, on OK, adds the object to the project. SetMode is the only place
 * Mode changes, and like the other Set helpers it re-posts itself to the UI thread when called
 * from a non-UI thread. A WinForms timer ages the last fix to colour the acquire button, and the
 * control paints itself as a rounded rectangle with a close glyph in its top-right corner.
 */
using CommonControls;

using DevExpress.Map;
using DevExpress.XtraEditors;
using DevExpress.XtraMap;

using QuadaLor.Core;
using QuadaLor.Language;

using RaptorData;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using Microsoft.Extensions.DependencyInjection;
using Talon.DialogBoxes;

namespace Talon.Controls
{
    public partial class NewMapObjectControl : BaseControlForProjectData
    {
        /// <summary>
        /// Called only by the history button, with the SurfaceFeatureManager command and null
        /// arguments.
        /// </summary>
        private System.Action<QuadaLor.Core.IProject, ApplicationCommandEnum, CommandArgs> _commandRequestCallback;
        /// <summary>
        /// Set to true once a finished object is confirmed with OK in the naming dialog, and never
        /// reset here.
        /// </summary>
        public bool NewObjectsCreated;
        /// <summary>
        /// Starts as the 16x16 glyph and is swapped for the 32x32 one by InitializeCloseButton when
        /// the control is taller than 80 pixels.
        /// </summary>
        private Image CloseButtonImage = Properties.Resources.delete_16x16;
        private const int CloseButtonSizeFactorLimit = 5;
        /// <summary>
        /// Stays Rectangle.Empty until InitializeCloseButton runs. OnPaint uses that empty value to
        /// initialise it lazily, and MouseClick hit-tests against it.
        /// </summary>
        private Rectangle CloseButtonRectangle;
        private readonly ICommandController CommandController;
        /// <summary>
        /// Set only after a vertex has been both stored and drawn, which needs a non-null
        /// MapProvider. It decides whether Stop opens the naming dialog or just returns to
        /// SetProperties.
        /// </summary>
        private bool HasAnyPointBeenAddedForCurrentObject;
        /// <summary>
        /// The last vertex kept for a line, not the last fix received. When it is null, the next
        /// line fix recentres the map and is always kept. It is also handed to
        /// MapProvider.MapObjectComplete.
        /// </summary>
        private CoordPoint LastReceivedCoordinateFromExternalDevice;
        /// <summary>
        /// Milliseconds since the last positioning message. Each message resets it to 0, and each
        /// tick of timerPositionReceived adds that timer's Interval.
        /// </summary>
        private int lastReceivedCoordinateTimeSpan;
        /// <summary>
        /// Seed for GetNextUniqueName. It is set from a confirmed dialog name or from typing in
        /// textEditObjectName, and cleared when a different object type is chosen so numbering
        /// restarts from the feature code.
        /// </summary>
        private string _lastUsedObjectName;
        private QuadaLor.Core.MapObject MapObjectBeingAdded;
        /// <summary>
        /// When set, UnsubscribeEvents saves the project's map objects and clears it.
        /// </summary>
        private bool _mapObjectRenamed;
        private readonly IMapProvider MapProvider;
        /// <summary>
        /// Starts as SetProperties, the first enum value, so an initial SetMode(SetProperties)
        /// changes nothing.
        /// </summary>
        private ModeEnum Mode;
        /// <summary>
        /// Latched after a point object takes its fix, so later fixes are ignored until the next
        /// Start click clears it.
        /// </summary>
        private bool positionAqcuired;
        private IPositioningSystemService _positioningSystemService;
        /// <summary>
        /// Never assigned, so it keeps its default None. The comparison in
        /// SetLastReceivedCoordinateTimeSpan is therefore true for both Ok and NoSignal, and the
        /// button colour is set on every call.
        /// </summary>
        private readonly StateEnum ReceiveState;
        /// <summary>
        /// Age limit in milliseconds. Once the last fix is this old or older, the acquire button
        /// turns yellow.
        /// </summary>
        private readonly int TimeLimitForBadConnectionForReceivedPosition = 1200;
        private GraphicsPath roundedRectangle;
        /// <summary>
        /// Countdown timer for the first fix. Its Elapsed event runs on a thread-pool thread, which
        /// is why Timer_Tick reaches the UI only through the invoking helpers.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Remaining milliseconds of the countdown. Start sets it to 5000 and each Timer_Tick
        /// subtracts 1000.
        /// </summary>
        private int TimeoutForPosition;

        public event EventHandler CloseToolRequested;

        public NewMapObjectControl(IMapProvider mapControl, ICommandController commandController, System.Action<QuadaLor.Core.IProject, ApplicationCommandEnum, CommandArgs> commandRequestCallback)
        {
            // Runs first so the designer's controls exist before the Tag and the fields below are
            // used.
            InitializeComponent();

            this._positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
            this.CommandController = commandController;
            // The click handler unboxes this Tag into ActionTypeEnum, so it must hold a value
            // before the first click.
            this.simpleButtonAcquirePosition.Tag = ActionTypeEnum.Start;
            this.MapProvider = mapControl;

            this._commandRequestCallback = commandRequestCallback;
        }

        public string MapObjectName => textEditObjectName.Text;

        /// <summary>
        /// Re-queried on every access by matching simpleButtonType.Text against each FeatureCode.
        /// It returns null while the button still shows a text that matches no definition, and
        /// SingleOrDefault throws if two definitions share a code.
        /// </summary>
        public MapObjectDefinition SelectedMapObject
        {
            get
            {
                var selectedMapObjectCode = simpleButtonType.Text;
                return CoreService.DefinedMapObjects.SingleOrDefault(o => o.FeatureCode == selectedMapObjectCode);
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            // Registers PositioningDataReceivedEvent as the receiver of every incoming fix for
            // this project.
            var ret = this._positioningSystemService.StartListenOnIncomingPositioningMessages(this.Project, null, this.PositioningDataReceivedEvent);
            if (ret.IsError)
            {
                MessageBox.Show(ret.Error, QuadaLor.Language.Resources.Error_PositionInitError_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The failure is first shown to the user and then still raised, so the caller's
                // subscription fails.
                throw new Exception("error");
            }
        }

        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();
            // Listening is only stopped when a project is set, matching how SubscribeEvents
            // started it with this.Project.
            if (Project != null)
            {
                this._positioningSystemService.StopListenOnIncomingPositioningMessages(this.PositioningDataReceivedEvent);
            }

            if (CommandController != null)
            {
                // Gives command mode back to the application, since acquisition or the naming
                // dialog may have turned it off.
                CommandController.SetCommandMode(true);
            }

            if (_mapObjectRenamed)
            {
                _mapObjectRenamed = false;
                Project.SaveMapObjects();
            }
        }

        public override void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            // The base call runs first because the switch below reads Project, which it sets.
            base.InitializeControl(projectInfo, receiverManager);
            switch (Project.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    break;

                case PositioningSystemEnum.TotalStation:
                    if (Project.TotalStationSetups == null || Project.TotalStationSetups.Count == 0)
                    {
                        labelTotalStationInfo.Text = QuadaLor.Language.Resources.Error_NoTotalStationSetupsExist_Text;
                    }
                    if (Project.TotalStationSetups == null || Project.TotalStationSetups.Count == 0)
                    {
                        labelTotalStationInfo.Text = QuadaLor.Language.Resources.Error_NoTotalStationSetupsExist_Text;
                    }
                    else
                    {
                        // Shows how many setups exist and when the last one was made. For example,
                        // with 3 setups the time comes from index 2.
                        labelTotalStationInfo.Text = string.Format(QuadaLor.Language.Resources.M_TotalStationSetupCreated_String, Project.TotalStationSetups.Count, Project.TotalStationSetups[Project.TotalStationSetups.Count - 1].TimeCreated);
                    }
                    labelTotalStationInfo.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// A point object replaces MapObjectBeingAdded with a fresh object holding one position. A
        /// line object creates the object on its first vertex and appends every later one. Any
        /// other type is ignored. Coordinates arrive as a GeoPoint (longitude to X, latitude to Y)
        /// or otherwise are cast to CartesianPoint.
        /// </summary>
        private void AddPointForMapObject(MapObjectDefinition mapObject, CoordPoint point, double altitude)
        {
            switch (mapObject.MapObjectType)
            {
                case MapObjectTypeEnum.Point:
                    if (point is GeoPoint geoPoint)
                    {
                        // Built from SelectedMapObject.FeatureCode rather than the mapObject
                        // argument; every caller passes SelectedMapObject, so the two agree.
                        MapObjectBeingAdded = new QuadaLor.Core.MapObject(SelectedMapObject.FeatureCode, null)
                        {
                            Positions = new System.Collections.Generic.List<Position3D>()
                                        {
                                            new Position3D()
                                            {
                                                X = geoPoint.Longitude,
                                                Y = geoPoint.Latitude,
                                                Z = altitude,
                                            }
                                        }
                        };
                    }
                    else
                    {
                        MapObjectBeingAdded = new QuadaLor.Core.MapObject(SelectedMapObject.FeatureCode, null)
                        {
                            Positions = new System.Collections.Generic.List<Position3D>()
                                        {
                                            new Position3D()
                                            {
                                                X = ((CartesianPoint)point).X,
                                                Y = ((CartesianPoint)point).Y,
                                                Z = altitude,
                                            }
                                        }
                        };
                    }
                    if (Project.PositioningSystem == PositioningSystemEnum.TotalStation)
                    {
                        // An empty setup list gives -1 here; MapObjectComplete recomputes the
                        // index and clamps it to 0.
                        MapObjectBeingAdded.TotalStationSetupIndex = Project.TotalStationSetups == null ? 0 : Project.TotalStationSetups.Count - 1;
                    }
                    break;

                case MapObjectTypeEnum.Line:
                    if (MapObjectBeingAdded == null)
                    {
                        MapObjectBeingAdded = new QuadaLor.Core.MapObject(mapObject.FeatureCode, null);
                    }
                    var geopoint = point as GeoPoint;
                    if (geopoint != null)
                    {
                        // Line vertices store Z as 0, so the altitude argument only reaches point
                        // objects.
                        MapObjectBeingAdded.Positions.Add(new Position3D()
                        {
                            X = geopoint.Longitude,
                            Y = geopoint.Latitude,
                            Z = 0f,
                        });
                    }
                    else
                    {
                        MapObjectBeingAdded.Positions.Add(new Position3D()
                        {
                            X = ((CartesianPoint)point).X,
                            Y = ((CartesianPoint)point).Y,
                            Z = 0f,
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the countdown timer's thread when no fix arrived in time. SetMode may be queued
        /// to the UI thread while the fields here are cleared at once; the SetProperties branch
        /// reads none of them.
        /// </summary>
        private void CancelAcquirePosition()
        {
            LastReceivedCoordinateFromExternalDevice = null;
            SetMode(ModeEnum.SetProperties);
            MapObjectBeingAdded = null;
            HasAnyPointBeenAddedForCurrentObject = false;
        }

        private void FocusControl(Control ctrl)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (ctrl.InvokeRequired)
            {
                // Re-posts the same call to the thread that created ctrl, so Focus always runs
                // there.
                ctrl.BeginInvoke(new MethodInvoker(() => this.FocusControl(ctrl)));
            }
            else
            {
                ctrl.Focus();
            }
        }

        /// <summary>
        /// Builds "base - N", where N is one more than the largest integer found after the last " -
        /// " in the matching names, or 1 if none is found. For example, with lastUsedName "Well -
        /// 3" and existing names "Well - 1", "Well - 3" and "Well - x", the base is "Well", the
        /// numbers are 1 and 3, and the result is "Well - 4".
        /// </summary>
        private string GetNextUniqueName(string featureCode, string lastUsedName)
        {
            List<QuadaLor.Core.MapObject> mapObjects;
            if (string.IsNullOrEmpty(lastUsedName))
            {
                mapObjects = Project.MapObjects.GetObjectsOfType(featureCode);
            }
            else
            {
                // Cuts the name back to the text before its first " - ". A name that starts with "
                // - " has index 0 and is left whole.
                if (lastUsedName.IndexOf(" - ") > 0)
                {
                    lastUsedName = lastUsedName.Substring(0, lastUsedName.IndexOf(" - "));
                }
                // This is a prefix match, so "Well" also collects "Wellhead - 7", and its number
                // counts toward N.
                mapObjects = Project.MapObjects.GetObjectsWithNameStartsWith(lastUsedName);
            }

            int nextNumber = 1;
            if (mapObjects.Count > 0)
            {
                var temp = mapObjects.Where(o => o.ObjectName.LastIndexOf(" - ") > 0);
                if (temp.Count() > 0)
                {
                    // The TryParse filter guarantees that the int.Parse below never throws.
                    // Suffixes such as "x" or "2a" are skipped.
                    var charReplace = temp.Select(o => o.ObjectName.Substring(o.ObjectName.LastIndexOf(" - ") + 3)).Where(o => int.TryParse(o, out _));
                    if (charReplace.Any())
                    {
                        nextNumber = charReplace.Select(o => int.Parse(o)).Max() + 1;
                    }
                }
            }
            if (!string.IsNullOrEmpty(lastUsedName))
            {
                return $"{lastUsedName} - {nextNumber}";
            }
            // Reached when no name has been used yet, so numbering is based on the feature code,
            // e.g. "TREE - 2" existing gives "TREE - 3".
            return $"{featureCode} - {nextNumber}";
        }

        private void InitializeCloseButton()
        {
            var rec = this.ClientRectangle;
            // The radius of 10 gives 20-pixel corner arcs. The path is rebuilt from the current
            // client area on every resize.
            this.roundedRectangle = RoundedRect(rec, 10);

            if (80 >= this.Height)
            {
                CloseButtonImage = Properties.Resources.delete_16x16;
            }
            else
            {
                CloseButtonImage = Properties.Resources.delete_32x32;
            }
            // Places the glyph 4 pixels in from the top and right edges. At the designer size of
            // 492x104, with a 32-pixel-wide image, the rectangle starts at x = 492 - 32 - 4 = 456.
            this.CloseButtonRectangle = new Rectangle(this.Width - CloseButtonImage.Width - 4, 4, CloseButtonImage.Width, CloseButtonImage.Height);
        }

        /// <summary>
        /// Needs MapObjectBeingAdded to be set, which the ObjectCompleted path guarantees. An empty
        /// name falls back to the feature code.
        /// </summary>
        private void MapObjectComplete(string name)
        {
            if (SelectedMapObject != null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = MapObjectBeingAdded.FeatureCode;
                }
                MapObjectBeingAdded.ObjectName = name;
                if (this.Project.PositioningSystem == PositioningSystemEnum.TotalStation)
                {
                    MapObjectBeingAdded.TotalStationSetupIndex = Project.TotalStationSetups == null ? 0 : Project.TotalStationSetups.Count - 1;
                    if (MapObjectBeingAdded.TotalStationSetupIndex < 0)
                    {
                        // Covers an empty setup list, where Count - 1 is -1.
                        MapObjectBeingAdded.TotalStationSetupIndex = 0;
                    }
                }
                if (!Project.AddMapObject(MapObjectBeingAdded, out var error))
                {
                    string message = string.Format(QuadaLor.Language.Resources.Error_CouldNotAddSurfaceFeature_String, name, error);
                    QuadaLor.Core.Logger.WriteLog(LogLevelEnum.Error, error);
                    MessageBox.Show(message, QuadaLor.Language.Resources.SurfaceFeatures_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Runs whether or not the project accepted the object, and the last kept vertex is
                // cleared afterwards so the next line starts fresh.
                MapProvider.MapObjectComplete(MapObjectBeingAdded, LastReceivedCoordinateFromExternalDevice);
                LastReceivedCoordinateFromExternalDevice = null;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var myBrush = new SolidBrush(this.BackColor))
            {
                if (roundedRectangle != null)
                {
                    // Reassigning Region on every paint clips the control to the rounded outline,
                    // so its square corners are neither drawn nor hit.
                    this.Region = new Region(roundedRectangle);

                    e.Graphics.FillPath(myBrush, roundedRectangle);
                }

                // Lets the first paint set up the close button even if no Resize has happened yet.
                if (CloseButtonRectangle == Rectangle.Empty && CloseButtonImage != null)
                {
                    this.InitializeCloseButton();
                }

                e.Graphics.DrawImage(CloseButtonImage, this.CloseButtonRectangle);
            }
        }

        /// <summary>
        /// The last shape of the selected type is removed from the map. With removeFromProject, the
        /// last object saved in the project is removed from it too.
        /// </summary>
        private void RemoveLastObjectFromMap(bool removeFromProject = false)
        {
            MapObjectBeingAdded = null;
            // SelectedMapObject must not be null here, because its MapObjectType picks which shape
            // list the provider trims.
            this.MapProvider.DeleteLastMapObject(SelectedMapObject.MapObjectType);
            // The Count guard keeps the delete from running on an empty collection.
            if (removeFromProject && Project.MapObjects.Count > 0)
            {
                Project.DeleteMapObject(out _);
            }
        }

        /// <summary>
        /// Traces the four corners clockwise, starting at the top left with sweeps from 180, 270, 0
        /// and 90 degrees, and GDI+ joins consecutive arcs with straight edges. For bounds 492x104
        /// and radius 10, the 20x20 arc box sits at (0,0), (472,0), (472,84) and (0,84).
        /// </summary>
        static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            GraphicsPath path = new GraphicsPath();

            // A zero radius would give zero-sized arcs, so a plain rectangle is returned instead.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }
            // top left arc
            path.AddArc(arc, 180, 90);

            // top right arc
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        private void SetButtonText(Control button, string text)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (simpleButtonAcquirePosition.InvokeRequired)
            {
                simpleButtonAcquirePosition.BeginInvoke(new MethodInvoker(() => this.SetButtonText(button, text)));
            }
            else
            {
                button.Text = text;
            }
        }

        private void SetButtonImage(SimpleButton button, ImageEnum image)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (simpleButtonAcquirePosition.InvokeRequired)
            {
                simpleButtonAcquirePosition.BeginInvoke(new MethodInvoker(() => this.SetButtonImage(button, image)));
            }
            else
            {
                Image buttonImage = null;
                switch (image)
                {
                    case ImageEnum.Add:
                        // Both glyphs come from the DevExpress image cache by resource path. Any
                        // other enum value would leave the button without an image.
                        buttonImage = DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/actions/add_32x32.png");
                        break;

                    case ImageEnum.Stop:
                        buttonImage = DevExpress.Images.ImageResourceCache.Default.GetImage("images/arrows/stop_32x32.png");
                        break;
                }
                button.ImageOptions.Image = buttonImage;
            }
        }

        private void SetControlBackground(Control ctrl, Color color)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (ctrl.InvokeRequired)
            {
                ctrl.BeginInvoke(new MethodInvoker(() => this.SetControlBackground(ctrl, color)));
            }
            else
            {
                ctrl.BackColor = color;
            }
        }

        private void SetLastReceivedCoordinateTimeSpan(int value)
        {
            // Called with 0 from each positioning message and with the grown age from the WinForms
            // timer. For example, with the default 100 ms Interval, twelve ticks without a fix
            // give 1200 and the state flips to NoSignal.
            lastReceivedCoordinateTimeSpan = value;
            if (!timerPositionReceived.Enabled)
            {
                if (this.InvokeRequired)
                {
                    // A WinForms timer must be started from the UI thread, and positioning
                    // messages may arrive on another thread.
                    this.BeginInvoke(new MethodInvoker(() => timerPositionReceived.Start()));
                }
                else
                {
                    timerPositionReceived.Start();
                }
            }

            StateEnum state = StateEnum.Ok;
            if (lastReceivedCoordinateTimeSpan >= TimeLimitForBadConnectionForReceivedPosition)
            {
                state = StateEnum.NoSignal;
            }

            if (ReceiveState != state)
            {
                SetControlBackground(simpleButtonAcquirePosition, state == StateEnum.Ok ? Color.Green : Color.Yellow);
            }
        }

        /// <summary>
        /// Does nothing when the mode does not change. Every branch leaves
        /// simpleButtonAcquirePosition.Tag in step with the glyph, so the next click does what the
        /// glyph shows.
        /// </summary>
        private void SetMode(ModeEnum mode)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (simpleButtonAcquirePosition.InvokeRequired)
            {
                simpleButtonAcquirePosition.BeginInvoke(new MethodInvoker(() => this.SetMode(mode)));
            }
            else
            {
                if (mode != Mode)
                {
                    Mode = mode;
                    switch (mode)
                    {
                        case ModeEnum.AcquirePosition:
                            // Turns off application command mode while positions are captured.
                            // SetProperties or UnsubscribeEvents turns it back on.
                            this.CommandController.SetCommandMode(false);
                            simpleButtonAcquirePosition.Tag = ActionTypeEnum.Stop;
                            this.SetButtonImage(simpleButtonAcquirePosition, ImageEnum.Stop);
                            simpleButtonAcquirePosition.Enabled = true;
                            simpleButtonType.Enabled = false;
                            labelControlReceivedPosition.Visible = true;
                            break;

                        case ModeEnum.SetProperties:
                            StopTimer();
                            this.CommandController.SetCommandMode(true);
                            simpleButtonAcquirePosition.Visible = true;
                            simpleButtonAcquirePosition.Tag = ActionTypeEnum.Start;
                            this.SetButtonImage(simpleButtonAcquirePosition, ImageEnum.Add);
                            simpleButtonAcquirePosition.Enabled = true;
                            labelControlReceivedPosition.Visible = false;
                            simpleButtonType.Enabled = true;
                            LastReceivedCoordinateFromExternalDevice = null;
                            break;

                        case ModeEnum.ObjectCompleted:
                            // Reached only after at least one vertex was added, so
                            // MapObjectBeingAdded is non-null for the name proposal below.
                            StopTimer();
                            this.CommandController.SetCommandMode(false);
                            System.Media.SystemSounds.Beep.Play();
                            string nextNumber = GetNextUniqueName(this.MapObjectBeingAdded.FeatureCode, _lastUsedObjectName);
                            MapObjectBeingAdded.ObjectName = nextNumber;
                            NewMapObjectForm nmof = new NewMapObjectForm();
                            nmof.LoadData(MapObjectBeingAdded);
                            // The dialog is modal on the UI thread and may change
                            // MapObjectBeingAdded.ObjectName, which is read back on OK.
                            var dialogResult = nmof.ShowDialog();
                            this.SetButtonImage(simpleButtonAcquirePosition, ImageEnum.Add);
                            simpleButtonType.Enabled = true;
                            labelControlReceivedPosition.Visible = true;
                            simpleButtonAcquirePosition.Tag = ActionTypeEnum.Start;
                            if (dialogResult == DialogResult.OK)
                            {
                                _lastUsedObjectName = MapObjectBeingAdded.ObjectName;
                                this.NewObjectsCreated = true;
                                this.MapObjectComplete(MapObjectBeingAdded.ObjectName);
                            }
                            else
                            {
                                // Cancel removes only the drawn shape; the object was never added
                                // to the project. Mode stays ObjectCompleted and command mode
                                // stays off until the next mode change.
                                this.RemoveLastObjectFromMap();
                            }

                            break;
                    }
                }
            }
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Enabled = false;
                // Dropping the reference makes the next Start click build a new timer with a fresh
                // handler.
                timer = null;
            }
        }

        private void RenameLastObject(string newName)
        {
            // After MapObjectComplete the field still points at the object just added, so a rename
            // changes that stored object. The flag makes UnsubscribeEvents save it.
            if (!string.IsNullOrEmpty(newName) && this.MapObjectBeingAdded != null)
            {
                this.MapObjectBeingAdded.ObjectName = newName;
                _mapObjectRenamed = true;
            }
        }
        #region Events

        private void NewMapObjectControl_Resize(object sender, EventArgs e)
        {
            // Rebuilds the outline and the glyph position so both follow the new size.
            this.InitializeCloseButton();
        }

        private void simpleButtonHistory_Click(object sender, EventArgs e)
        {
            this._commandRequestCallback?.Invoke(this.Project, ApplicationCommandEnum.SurfaceFeatureManager, null);
        }

        private void NewMapObjectControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Only clicks on the control's own surface reach this handler, not clicks on its child
            // controls.
            if (this.CloseButtonRectangle.Contains(e.Location))
            {
                this.CloseToolRequested?.Invoke(this, new EventArgs());
            }
        }

        private void NewMapObjectControl_Load(object sender, EventArgs e)
        {
            // A non-null Tag means a type was already chosen, so reloading does not overwrite it.
            if (simpleButtonType.Tag == null)
            {
                string featureCodeToUse = Properties.Settings.Default.LastUseMapObject;
                MapObjectDefinition usedObject = CoreService.DefinedMapObjects.FirstOrDefault(o => o.FeatureCode == featureCodeToUse);
                // A saved code that no longer matches a definition falls back to the first
                // definition. With no definitions at all, the saved code is still used if it is
                // not empty.
                if (usedObject == null)
                {
                    MapObjectDefinition first = CoreService.DefinedMapObjects.FirstOrDefault();
                    if (first != null)
                    {
                        featureCodeToUse = first.FeatureCode;
                    }
                }
                if (!string.IsNullOrEmpty(featureCodeToUse))
                {
                    simpleButtonType.Text = featureCodeToUse;
                    simpleButtonType.Tag = featureCodeToUse;
                }
            }
        }

        private void SimpleButtonAcquirePosition_Click(object sender, EventArgs e)
        {
            switch ((ActionTypeEnum)this.simpleButtonAcquirePosition.Tag)
            {
                // Clears everything left from the previous object before listening, so a point or
                // line always starts empty.
                case ActionTypeEnum.Start:
                    MapObjectBeingAdded = null;
                    HasAnyPointBeenAddedForCurrentObject = false;
                    LastReceivedCoordinateFromExternalDevice = null;
                    TimeoutForPosition = 5000;
                    if (timer == null)
                    {
                        // The 1000 ms interval matches the step that Timer_Tick subtracts.
                        timer = new System.Timers.Timer(1000);
                        timer.Elapsed += Timer_Tick;
                    }
                    this.positionAqcuired = false;
                    // SetMode runs before the timer is enabled, so the first tick already sees
                    // AcquirePosition.
                    SetMode(ModeEnum.AcquirePosition);
                    timer.Enabled = true;
                    break;

                case ActionTypeEnum.Stop:
                    LastReceivedCoordinateFromExternalDevice = null;
                    // Stop with no vertex drawn simply returns to SetProperties without the naming
                    // dialog.
                    if (HasAnyPointBeenAddedForCurrentObject)
                    {
                        SetMode(ModeEnum.ObjectCompleted);
                    }
                    else
                    {
                        SetMode(ModeEnum.SetProperties);
                    }
                    break;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Starting from 5000, ticks leave 4000, 3000, 2000 and 1000, which the button shows as
            // 4 down to 1. The fifth tick reaches 0 and cancels.
            TimeoutForPosition = TimeoutForPosition - 1000;
            if (TimeoutForPosition <= 0)
            {
                timer.Enabled = false;
                CancelAcquirePosition();
            }
            else
            {
                if (Mode == ModeEnum.AcquirePosition)
                {
                    string text = string.Format("Stop aqcuire ({0})", TimeoutForPosition / 1000);
                    SetButtonText(simpleButtonAcquirePosition, text);
                }
            }
        }

        /// <summary>
        /// Every message resets the signal age, but it only builds geometry while acquiring, before
        /// a point has latched, and with a known object type. The first accepted fix stops the
        /// countdown, so the timeout only limits the wait for that first fix.
        /// </summary>
        private void PositioningDataReceivedEvent(IPosData data)
        {
            switch (data.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    {
                        SetLastReceivedCoordinateTimeSpan(0);

                        if (!this.positionAqcuired && Mode == ModeEnum.AcquirePosition && SelectedMapObject != null)
                        {
                            StopTimer();
                            string text = string.Format("Stop aqcuire");
                            SetButtonText(simpleButtonAcquirePosition, text);

                            switch (SelectedMapObject.MapObjectType)
                            {
                                case MapObjectTypeEnum.Point:
                                    this.positionAqcuired = true;
                                    AddPointForMapObject(SelectedMapObject, new GeoPoint(data.Latitude, data.Longitude), data.Altitude);

                                    if (MapProvider != null)
                                    {
                                        MapProvider.AddPointForMapObject(SelectedMapObject, data.Longitude, data.Latitude);
                                        HasAnyPointBeenAddedForCurrentObject = true;
                                    }
                                    // A point needs one fix, so it goes straight to the naming
                                    // dialog.
                                    SetMode(ModeEnum.ObjectCompleted);
                                    break;
                                case MapObjectTypeEnum.Line:
                                    bool moveToPoint = false;
                                    if (this.LastReceivedCoordinateFromExternalDevice == null)
                                    {
                                        // The first line vertex recentres the map and is always
                                        // kept.
                                        MapProvider.CenterMap(data.Longitude, data.Latitude);
                                        moveToPoint = true;
                                    }
                                    else
                                    {
                                        GeoPoint gp = (GeoPoint)LastReceivedCoordinateFromExternalDevice;
                                        // The stored point has no altitude, so 0 is passed for both
                                        // heights and only the horizontal distance is compared.
                                        double dist = CoordinateHelper.CalculateGeoLocationDistance(gp.Latitude, gp.Longitude, 0, data.Latitude, data.Longitude, 0);
                                        // Distance is measured from the last kept vertex, not the
                                        // last fix. For example, fixes drifting 0.01 apart give
                                        // 0.01 and then 0.02 from that vertex, both skipped, and
                                        // the third at 0.03 is kept.
                                        if (dist > 0.02)
                                        {
                                            moveToPoint = true;
                                        }
                                    }
                                    if (moveToPoint)
                                    {
                                        AddPointForMapObject(SelectedMapObject, new GeoPoint(data.Latitude, data.Longitude), data.Altitude);
                                        if (MapProvider != null)
                                        {
                                            MapProvider.AddPointForMapObject(SelectedMapObject, data.Longitude, data.Latitude);
                                            HasAnyPointBeenAddedForCurrentObject = true;
                                        }
                                        // Updated only when a vertex is kept, which makes the
                                        // threshold above cumulative.
                                        LastReceivedCoordinateFromExternalDevice = new GeoPoint(data.Latitude, data.Longitude);
                                    }

                                    break;
                            }
                        }
                    }
                    break;

                case PositioningSystemEnum.TotalStation:
                    {
                        SetLastReceivedCoordinateTimeSpan(0);

                        if (!this.positionAqcuired && Mode == ModeEnum.AcquirePosition && SelectedMapObject != null)
                        {
                            StopTimer();

                            switch (SelectedMapObject.MapObjectType)
                            {
                                case MapObjectTypeEnum.Point:
                                    this.positionAqcuired = true;
                                    // Total station data carries X in Longitude and Y in Latitude,
                                    // so they map directly onto CartesianPoint.
                                    AddPointForMapObject(SelectedMapObject, new CartesianPoint(data.Longitude, data.Latitude), data.Altitude);
                                    if (MapProvider != null)
                                    {
                                        MapProvider.AddCartesianPointForMapObject(SelectedMapObject, data.Longitude, data.Latitude);
                                        HasAnyPointBeenAddedForCurrentObject = true;
                                        MapProvider.CenterMap(data.Longitude, data.Latitude);
                                    }
                                    SetMode(ModeEnum.ObjectCompleted);
                                    break;
                                case MapObjectTypeEnum.Line:
                                    bool moveToPoint = false;
                                    if (this.LastReceivedCoordinateFromExternalDevice == null)
                                    {
                                        MapProvider.CenterMap(data.Longitude, data.Latitude);
                                        moveToPoint = true;
                                    }
                                    else
                                    {
                                        // Every later total station fix is kept as a line vertex
                                        // with no distance filter; only the first recentres the
                                        // map.
                                        moveToPoint = true;
                                    }
                                    if (moveToPoint)
                                    {
                                        AddPointForMapObject(SelectedMapObject, new CartesianPoint(data.Longitude, data.Latitude), data.Altitude);
                                        if (MapProvider != null)
                                        {
                                            MapProvider.AddCartesianPointForMapObject(SelectedMapObject, data.Longitude, data.Latitude);
                                            HasAnyPointBeenAddedForCurrentObject = true;
                                        }
                                        LastReceivedCoordinateFromExternalDevice = new CartesianPoint(data.Longitude, data.Latitude);
                                    }

                                    break;
                            }
                            // The coordinate readout is refreshed only for fixes taken while
                            // acquiring.
                            string text = string.Format("X:{0}, Y:{1}", data.Longitude, data.Latitude);
                            SetButtonText(labelControlReceivedPosition, text);
                            break;
                        }
                    }
                    break;
            }
        }

        private void SimpleButtonRenameObject_Click(object sender, EventArgs e)
        {
            // Swaps the read-only name label for the editable text box and hides the button
            // itself.
            labelControlObjectNameValue.Visible = false;
            textEditObjectName.Visible = true;
            simpleButtonRenameObject.Visible = false;
        }

        private void SimpleButtonRemoveLastObject_Click(object sender, EventArgs e)
        {
            // Defaults to No, so a hurried Enter keeps the object.
            if (XtraMessageBox.Show(Resources.M_DoYouWantToRemoveMapObject_Text, Resources.DeleteItem_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Removes both the drawn shape and the project's record before returning to
                // SetProperties.
                RemoveLastObjectFromMap(true);
                SetMode(ModeEnum.SetProperties);
            }
        }

        private void NewMapObjectControl_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void TimerPositionReceived_Tick(object sender, EventArgs e)
        {
            // Adds the WinForms timer's Interval each tick, so the age grows by that step until
            // the next message resets it.
            SetLastReceivedCoordinateTimeSpan(lastReceivedCoordinateTimeSpan + timerPositionReceived.Interval);
        }

        private void TextEditObjectName_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, so each keystroke both renames the current object and
            // becomes the base for the next proposed name.
            this.RenameLastObject(textEditObjectName.Text);
            _lastUsedObjectName = textEditObjectName.Text;
        }

        private void SimpleButtonType_Click(object sender, EventArgs e)
        {
            SelectionForm control = new SelectionForm("NewMapObject")
            {
                StartPosition = FormStartPosition.CenterParent
            };
            if (CoreService.DefinedMapObjects != null)
            {
                // Each feature code serves as both the option id and its display text.
                var options = CoreService.DefinedMapObjects.Select(o => new[] { o.FeatureCode, o.FeatureCode }).ToList();
                control.AddOptions(options);
                string selectedFeatureCode = SelectedMapObject != null ? SelectedMapObject.FeatureCode : "";
                // The map provider is cast to Control so the selection form can be positioned
                // against it.
                var info = new SettingsControlManager.SettingDisplayInfo(control, (Control)this.MapProvider, null, SettingsControlManager.ControlTypeEnum.InputForm)
                {
                    SettingClosedCallback = ObjectTypeSelected
                };
                SettingsControlManager.SettingControlLocationRequest(info);
            }
        }

        /// <summary>
        /// On OK this drops any object in progress, shows and persists the chosen code, and clears
        /// the remembered name. Whatever the result, the selection form's location request is
        /// released at the end.
        /// </summary>
        private void ObjectTypeSelected(object arg1, CloseWithObjectEventArgs eventArgs)
        {
            if (eventArgs.Result == DialogResult.OK)
            {
                MapObjectBeingAdded = null;
                var info = eventArgs.SelectionInfo;
                string currentlySelected = SelectedMapObject != null ? SelectedMapObject.FeatureCode : "";
                if (info.SelectedItemId != null)
                {
                    var button = simpleButtonType;
                    button.Text = info.SelectedItemId;
                    button.Tag = info.SelectedItemId;
                    Properties.Settings.Default.LastUseMapObject = info.SelectedItemId;
                    Properties.Settings.Default.Save();
                }
                _lastUsedObjectName = null;
                // The mode is reset only for a real change of type, and even then SetMode ignores
                // it if the mode is already SetProperties.
                if (info.SelectedItemId != currentlySelected)
                {
                    SetMode(ModeEnum.SetProperties);
                }
            }
            SettingsControlManager.SettingControlLocationRequest(null);
        }

        #endregion Events

        #region NEW

        /// <summary>
        /// Stored in simpleButtonAcquirePosition.Tag to tell what the next click does.
        /// </summary>
        private enum ActionTypeEnum
        {
            Start,
            Stop,
        }

        private enum ImageEnum
        {
            Add,
            Stop,
        }

        /// <summary>
        /// Only SetMode assigns these to Mode. SetProperties is both the default and the idle
        /// state.
        /// </summary>
        private enum ModeEnum
        {
            SetProperties,
            AcquirePosition,
            ObjectCompleted,
        }

        /// <summary>
        /// None is the default that ReceiveState keeps, so it never equals a computed state.
        /// </summary>
        private enum StateEnum
        {
            None,
            Ok,
            NoSignal,
        }
        #endregion
    }
}
