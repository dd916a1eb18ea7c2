/*
 * Shows a color swatch, outlined in black, over the middle half of the control; clicking it opens
 * a color dialog. LoadData supplies the starting color, an object that is passed back, and a
 * callback. Choosing a different color through CurrentColor calls that callback with the object
 * and the new color. Because LoadData assigns the field directly, loading a color does not fire
 * the callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Core;

namespace Talon.Controls;

/// <summary>
/// Control that contains a color rectangle that when clicked on the
/// control will open a color picker.
/// </summary>
public partial class SettingWithColorControl : DevExpress.XtraEditors.XtraUserControl, ISettingComponent
{
    public enum SettingTypeEnum
    {
        ForDesign,
        ChannelAntennaSeparation,
        ChannelArrayWidth,
        ReceiverCount,
        Depth,
        PositionPoleHeight,
        Samples,
        TimeInterval,
        TrigInterval
    }

    private Color _currentColor;

    /// <summary>
    /// Recomputed on every resize; it stays empty, so nothing visible is painted, until the first
    /// resize.
    /// </summary>
    private Rectangle _colorRect;

    private object _handledObject;

    private bool loadComplete = false;

    private Action<object, Color> _colorChanged;

    public SettingWithColorControl(IProject project = null)
    {
        InitializeComponent();
    }

    public Color CurrentColor
    {
        get { return _currentColor; }
        set
        {
            // The callback fires only on a real change, so picking the same color again does
            // nothing.
            if (_currentColor != value)
            {
                _currentColor = value;
                _colorChanged?.Invoke(_handledObject, _currentColor);
            }
        }
    }

    public void LoadData(object handledObject, Action<object, Color> colorChanged, Color currentColor)
    {
        // Setting this before the Load event makes the Load handler skip its own refresh.
        loadComplete = true;
        this._handledObject = handledObject;
        this._currentColor = currentColor;
        this._colorChanged = colorChanged;

        RefreshData();
    }

    public void RefreshData()
    {
        Invalidate();
    }

    public void InvalidateControl()
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        using (SolidBrush sb = new SolidBrush(_currentColor))
        {
            e.Graphics.FillRectangle(sb, _colorRect);
            e.Graphics.DrawRectangle(Pens.Black, _colorRect);
        }
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);

        // The swatch spans the middle half of the width with a 2-pixel inset top and bottom. At
        // 372x17 it becomes (93, 2, 186, 13).
        int quarterWidth = Width / 4;
        _colorRect = new Rectangle(quarterWidth, 2, Width - (quarterWidth * 2), Height - 4);
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        // Only clicks inside the swatch open the picker; the dialog starts from the current color.
        if (_colorRect.Contains(e.Location))
        {
            ColorDialog cd = new ColorDialog() { Color = _currentColor };

            if (cd.ShowDialog() == DialogResult.OK)
            {
                CurrentColor = cd.Color;
                Invalidate();
            }
        }
    }

    private void SettingWithColorControl_Load(object sender, EventArgs e)
    {
        // Refreshes once on Load only if LoadData has not already run.
        if (!loadComplete)
        {
            loadComplete = true;
            RefreshData();
        }
    }


    public void LoadData(IProject project)
    {
    }

    public void CleanUp()
    {
    }
}
