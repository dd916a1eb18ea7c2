/*
 * Shows four step buttons; while receivers are assigned, a step raises PropertyChanged once per
 * receiver with a shifted value built from its signal position, runs and clipped samples. Pressing
 * a button starts a 100 ms timer that repeats the step while the button is held. Releasing before
 * the first tick applies one step instead. Button, timer and release handlers share ChangeType,
 * buttonHeld and timerCount. No step is raised before Load sets EnableEvents.
 */
#region|| Using ||
using DevExpress.XtraEditors;
using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace Talon.Controls
{
  public partial class FirstArrivalAdjustmentControl : XtraUserControl
  {
    #region|| Nested Types ||
    /// <summary>
    /// Event payload: the receiver and the value it should take after the step.
    /// </summary>
    public class PropertyChangedInfo
    {
      public IReceiverInfo Receiver;
      public int NewValue;
    }

    /// <summary>
    /// Which held button drives the step; Decrease buttons map to positive steps (+1, +16) and
    /// Increase buttons to negative ones (-1, -16).
    /// </summary>
    private enum ChangeTypeEnum
    {
      None,
      UpLarge,
      UpSmall,
      DownSmall,
      DownLarge
    }
    #endregion

    #region|| Class Level Member Variables ||
    private ChangeTypeEnum ChangeType;
    private bool EnableEvents;
    private readonly System.Timers.Timer timer = new System.Timers.Timer() { Interval = 100, Enabled = false };
    public List<IReceiverInfo> receivers;
    /// <summary>
    /// Reentry counter; only the call that raises it from 0 to 1 raises events.
    /// </summary>
    private int signalPosLock;
    /// <summary>
    /// Ticks since the last press; zero at release means no repeat fired.
    /// </summary>
    private int timerCount;
    private bool buttonHeld;
    #endregion

    #region|| Public Events ||
    public event EventHandler<PropertyChangedInfo> PropertyChanged;
    #endregion

    #region|| Constructor ||
    public FirstArrivalAdjustmentControl()
    {
      InitializeComponent();
      timer.Elapsed += Timer_Elapsed;
    }
    #endregion

    #region|| Properties ||
    public List<IReceiverInfo> Receivers
    {
      get => receivers;
      set
      {
        // Only a new list reference re-checks enabling; changing the current list in place leaves
        // button states as they are.
        if (value != receivers)
        {
          receivers = value;
          labelControlSignalPosition.Enabled = simpleButtonDecreaseSmall.Enabled = simpleButtonIncreaseSmall.Enabled = simpleButtonDecreaseLarge.Enabled = simpleButtonIncreaseLarge.Enabled = receivers != null && receivers.Count > 0;
        }
      }
    }
    #endregion

    #region|| Private Methods ||
    private void PerformSignalPositionAdjustment(short adjustment)
    {
      // A call that overlaps another, such as a timer tick during a release, skips its step but
      // still decrements below.
      if (Interlocked.Increment(ref signalPosLock) == 1)
      {
        if (receivers != null && receivers.Count > 0 && EnableEvents)
        {
          foreach (IReceiverInfo receiver in receivers)
          {
            // Cast to short wraps on overflow; e.g. position 3, runs 4, clipped 2 gives 14, and a
            // step of -16 gives -2.
            short actualSig = (short)((receiver.SignalPosition * receiver.Runs) + receiver.ClippedSamples);
            short newValue = (short)(actualSig + adjustment);

            PropertyChanged?.Invoke(this, new PropertyChangedInfo() { Receiver = receiver, NewValue = newValue });
          }
        }
      }
      Interlocked.Decrement(ref signalPosLock);
    }

    /// <summary>
    /// Without a SynchronizingObject, System.Timers.Timer raises this on a thread-pool thread, so
    /// PropertyChanged can fire off the UI thread.
    /// </summary>
    private void Timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      // The timer is stopped while a tick runs and restarted at the end while the button is still
      // held. Ticks do not overlap, and the next one comes 100 ms after this one finishes.
      timer.Enabled = false;
      if (receivers != null && receivers.Count > 0 && EnableEvents)
      {
        timerCount++;
        short increment = 0;
        switch (ChangeType)
        {
          case ChangeTypeEnum.DownSmall:
            increment = 1;
            break;
          case ChangeTypeEnum.DownLarge:
            increment = 16;
            break;
          case ChangeTypeEnum.UpSmall:
            increment = -1;
            break;
          case ChangeTypeEnum.UpLarge:
            increment = -16;
            break;
        }
        PerformSignalPositionAdjustment(increment);
      }
      // The lock keeps this restart from re-enabling the timer after MouseUp or MouseLeave has
      // cleared buttonHeld.
      lock (timer)
      {
        timer.Enabled = buttonHeld;
      }
    }

    private void SimpleButtonSignalPosition_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        timerCount = 0;
        if (sender == simpleButtonIncreaseSmall)
          ChangeType = ChangeTypeEnum.UpSmall;
        else if (sender == simpleButtonIncreaseLarge)
          ChangeType = ChangeTypeEnum.UpLarge;
        else if (sender == simpleButtonDecreaseSmall)
          ChangeType = ChangeTypeEnum.DownSmall;
        else if (sender == simpleButtonDecreaseLarge)
          ChangeType = ChangeTypeEnum.DownLarge;
        else
          ChangeType = ChangeTypeEnum.None;
        lock (timer)
        {
          buttonHeld = true;
          timer.Enabled = true;
        }
      }
    }

    private void SimpleButtonSignalPosition_MouseUp(object sender, MouseEventArgs e)
    {
      lock (timer)
      {
        buttonHeld = false;
        timer.Enabled = false;
      }
      // Gives a quick click a single step; after MouseLeave, ChangeType is None, so the step is 0.
      if (timerCount == 0)
      {
        short increment = 0;
        switch (ChangeType)
        {
          case ChangeTypeEnum.DownSmall:
            increment = 1;
            break;
          case ChangeTypeEnum.DownLarge:
            increment = 16;
            break;
          case ChangeTypeEnum.UpSmall:
            increment = -1;
            break;
          case ChangeTypeEnum.UpLarge:
            increment = -16;
            break;
        }
        PerformSignalPositionAdjustment(increment);
      }
    }

    private void SimpleButtonSignalPosition_MouseLeave(object sender, EventArgs e)
    {
      lock (timer)
      {
        buttonHeld = false;
        timer.Enabled = false;
      }
      // Clearing ChangeType makes a later release here apply a zero step.
      ChangeType = ChangeTypeEnum.None;
    }
  #endregion

  #region|| Event Handler ||
  private void SimpleButtonChangeSignalPosition_Click(object sender, EventArgs e)
    {
    }

    private void FirstArrivalAdjustmentControl_Load(object sender, EventArgs e)
    {
      EnableEvents = true;
    }
    #endregion
  }
}
