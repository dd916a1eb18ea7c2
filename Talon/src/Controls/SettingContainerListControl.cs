/*
 * Shows a scrolling list of setting-group controls, one per row of a single-column table panel,
 * with a caption strip that appears only when Title is non-empty. Groups can be added one at a
 * time, optionally at a given row and marshalled onto the UI thread, or in bulk. The first group
 * ever added takes the panel's initial row, and each later group gets a new zero-height absolute
 * row. ControlsAdded is shared by both AddSettings overloads to track whether that initial row is
 * taken. Lookup and removal walk the panel's child controls as BaseSettingsContainerControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Layout;
using QuadaLor.Core;

namespace Talon.Controls;

public partial class SettingContainerListControl : DevExpress.XtraEditors.XtraUserControl
{
    public object ObjectHandled;

    /// <summary>
    /// Tells both AddSettings overloads whether the panel's starting row already holds a group, so
    /// the first group reuses it instead of adding a row.
    /// </summary>
    private bool ControlsAdded = false;

    private string title = null;

    public SettingContainerListControl()
    {
        InitializeComponent();

        Helper.SetLabelStyle(this.labelControlSettingsCaption, 2, true, true);
        this.tablePanelMain.BackColor = Constants.ColorBackgroundBehindTouchControls;
    }

    public string Title
    {
        get { return title; }
        set
        {
            // Reassigning the same title is ignored, so the label is not reset needlessly.
            if (title != value)
            {
                title = value;
                labelControlSettingsCaption.Text = title;
                // The caption strip starts hidden and is shown only for a non-empty title.
                panelControlCaption.Visible = !string.IsNullOrEmpty(title);
            }
        }
    }

    /// <summary>
    /// Inner width available to a group; with the 5-pixel padding on each side, a 250-pixel panel
    /// gives 240.
    /// </summary>
    public int WidthForContainerControl { get { return tablePanelMain.Width - tablePanelMain.Padding.Horizontal; } }

    /// <summary>
    /// Add one setting to the display. Negative atRow will base decision on last element
    /// </summary>
    /// <param name="settings"></param>
    /// <param name="identifier"></param>
    /// <param name="atRow"></param>
    public void AddSettings(BaseSettingsContainerControl settings, string identifier = null, int atRow = -1)
    {
        // Calls from another thread are re-posted to the panel's thread and return at once, before
        // the add has happened.
        if (tablePanelMain.InvokeRequired)
        {
            tablePanelMain.BeginInvoke(new Action(() => { AddSettings(settings, identifier, atRow); }));
            return;
        }

        if (identifier != null)
            settings.Identifier = identifier;

        if (this.ControlsAdded == false)
            this.ControlsAdded = true;
        else
        {
            // With no row given, the new group goes into the trailing row if it is empty. After a
            // bulk add of two groups, rows 0 and 1 are filled and row 2 is blank, so atRow becomes
            // 2. The new row is inserted at 2 and the group is set there, which leaves the blank
            // row last.
            if (atRow < 0 && tablePanelMain.Rows.Count > 0)
            {
                bool addToNew = true;

                foreach (Control c in tablePanelMain.Controls.Cast<Control>())
                {
                    if (tablePanelMain.GetRow(c) == tablePanelMain.Rows.Count - 1)
                    {
                        addToNew = false;
                        break;
                    }
                }

                if (addToNew)
                    atRow = tablePanelMain.Rows.Count - 1;
            }

            TablePanelRow tablePanelRow = new TablePanelRow(TablePanelEntityStyle.Absolute, 0);

            // If the last row is occupied, atRow stays negative, so a row is appended and the
            // group is placed in it below.
            if (atRow >= 0)
                tablePanelMain.Rows.Insert(atRow, tablePanelRow);
            else
                tablePanelMain.Rows.Add(tablePanelRow);
        }

        tablePanelMain.Controls.Add(settings);

        if (atRow >= 0)
            tablePanelMain.SetRow(settings, atRow);
        else
            tablePanelMain.SetRow(settings, tablePanelMain.Rows.Count - 1);

        tablePanelMain.SetColumn(settings, 0);
    }

    /// <summary>
    /// Add collection of SettingsContainerControls and add blank row to end
    /// </summary>
    /// <param name="settingGroups"></param>
    public void AddSettings(List<BaseSettingsContainerControl> settingGroups)
    {
        tablePanelMain.SuspendLayout();

        TablePanelRow tablePanelRow;

        foreach (BaseSettingsContainerControl setting in settingGroups)
        {
            // The first group reuses the existing row 0, and every later group appends its own
            // row; each is then placed in the last row.
            if (this.ControlsAdded == false)
            {
                this.ControlsAdded = true;
                tablePanelRow = tablePanelMain.Rows[0];
            }
            else
            {
                tablePanelRow = new TablePanelRow(TablePanelEntityStyle.Absolute, 0);
                tablePanelMain.Rows.Add(tablePanelRow);
            }

            tablePanelMain.Controls.Add(setting);
            tablePanelMain.SetRow(setting, tablePanelMain.Rows.Count - 1);
            tablePanelMain.SetColumn(setting, 0);
        }

        //Always add blank row, since these are all the rows for the current settings
        tablePanelRow = new TablePanelRow(TablePanelEntityStyle.Absolute, 0);
        tablePanelMain.Rows.Add(tablePanelRow);
        tablePanelMain.ResumeLayout();
    }

    /// <summary>
    /// Searches the groups in control order and returns the first match, or null if no group holds
    /// the identifier.
    /// </summary>
    public BaseSettingControl FindSetting(string identifier)
    {
        foreach (BaseSettingsContainerControl setting in tablePanelMain.Controls)
        {
            BaseSettingControl item = setting.FindSetting(identifier);

            if (item != null)
                return item;
        }

        return null;
    }

    public BaseSettingsContainerControl FindSettingGroup(string identifier)
    {
        foreach (BaseSettingsContainerControl item in tablePanelMain.Controls)
        {
            if(item.Identifier == identifier)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Deferred query that flattens every group's settings in control order, skipping any child
    /// that is not a group.
    /// </summary>
    public IEnumerable<BaseSettingControl> GetAllSettings()
    {
        return tablePanelMain.Controls.OfType<BaseSettingsContainerControl>()
                .SelectMany(o => o.GetAllSettings(), (p, c) => c);
    }

    public void InvalidateAll()
    {
        tablePanelMain.Invalidate(true);
    }

    /// <summary>
    /// Walks the children in collection order. The matching group is set to the row Controls.Count
    /// - 1, and every later child moves up one row. For example, with three groups in rows 0, 1 and
    /// 2, moving the first sends it to row 2 and shifts the others to rows 1 and 0.
    /// </summary>
    public void MoveGroupLast(string identifier)
    {
        int offset = 0;
        for (int i = 0; i < tablePanelMain.Controls.Count; i++)
        {
            BaseSettingsContainerControl current = tablePanelMain.Controls[i] as BaseSettingsContainerControl;
            int row = tablePanelMain.GetRow(current);

            if (current.Identifier == identifier)
            {
                offset = -1; //Start moving up
                tablePanelMain.SetRow(current, tablePanelMain.Controls.Count - 1);
            }
            else if (offset != 0)
            {
                tablePanelMain.SetRow(current, row + offset);
            }
        }
    }

    public void RemoveGroup(string identifier)
    {
        if (tablePanelMain.Controls.Count > 0)
        {
            // Thread access is checked through the first child, so with no children the call runs
            // on the calling thread.
            if (tablePanelMain.Controls[0].InvokeRequired)
            {
                tablePanelMain.Controls[0].BeginInvoke(new Action(() => { RemoveGroup(identifier); }));
                return;
            }
        }

        foreach (BaseSettingsContainerControl item in tablePanelMain.Controls)
        {
            if (item.Identifier == identifier)
            {
                // Only the first matching group is removed. Its row is captured before removal and
                // deleted only if still in range. The loop breaks right after modifying the
                // collection, so enumeration does not continue over it.
                int iLocation = tablePanelMain.GetRow(item);
                tablePanelMain.Controls.Remove(item);

                if (iLocation >= tablePanelMain.Rows.Count)
                    break;
                else
                {
                    tablePanelMain.Rows.RemoveAt(iLocation);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Remove setting found by identifier
    /// </summary>
    /// <param name="identifier"></param>
    public void RemoveSetting(string identifier)
    {
        // Only the first group that finds the identifier is asked to remove it.
        foreach (BaseSettingsContainerControl setting in tablePanelMain.Controls)
        {
            if (setting.FindSetting(identifier) != null)
            {
                setting.RemoveSetting(identifier);
                return;
            }
        }
    }

    /// <summary>
    /// Works together with SuspendPainting on this control's window handle, so the two calls are
    /// meant to be paired.
    /// </summary>
    public void ResumePainting()
    {
        Win32.ResumePainting(this.Handle);
    }

    public void SuspendPainting()
    {
        Win32.SuspendPainting(this.Handle);
    }

    private void SettingsListControl_Resize(object sender, EventArgs e)
    {
    }

    private void SettingContainerListControl_Load(object sender, EventArgs e)
    {
    }
}
