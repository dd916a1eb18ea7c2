/*
 * Keeps a radargram in a bitmap twice the set width, with one pixel column per trace, and maps
 * trace numbers to columns through StartTraceNumber (the trace at column
 * StartXpositionForFirstTrace) and the count of plotted traces. Writers call LockAreaForNewTraces
 * or LockAreaForExistingTraces, which take the monitor, scroll the image in steps of half the set
 * width when the requested columns fall outside it, and return locked pixel data. Writers then
 * call UnlockArea, which releases the monitor, and SetCompletedTraces to count the columns
 * written. A lock call that returns null has already released the monitor. Readers copy plotted
 * columns out through GetRadargramForCurrentTraces under the same lock.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using CommonControls;
using QuadaLor.Core;

namespace Talon;

public class RadargramWorkCanvas
{
    private const double Overprovisioning = 1;
    private const int MinimumWidth = 500;
    public int Height;

    /// <summary>
    /// Reallocated only by SetNewSize, and only when the width or height changes.
    /// </summary>
    private CommonControls.DirectBitmap Canvas;
    private int numberOfTraces;
    private int startXpositionForFirstTrace;

    private readonly object lockObject = new object();

    /// <summary>
    /// Trace number drawn at column StartXpositionForFirstTrace; reset to 1 by ClearCurrentStatus
    /// and SetNewSize.
    /// </summary>
    public int StartTraceNumber { get; private set; } = 1;

    public RadargramWorkCanvas( int width, int height )
    {
        SetNewSize( width, height );
    }

    public int DirtyIndex => Canvas?.BitmapDirtyIndex ?? 0;

    public bool Empty => NumberOfTraces == 0;

    /// <summary>
    /// Trace number that would land in the last column, e.g. TotalWidth 1000, start trace 1 at
    /// column 0 gives 1000 + 1 - 0 - 1 = 1000.
    /// </summary>
    public int MaximumTraceNumberThisCanHold => TotalWidth + StartTraceNumber - StartXpositionForFirstTrace - 1;

    public int NextXpositionWhereToPlot => NumberOfTraces + StartXpositionForFirstTrace;

    public int NextTraceNumberToPlot => StartTraceNumber + NumberOfTraces;

    public int TotalWidth { get; private set; }

    public int WidthSet { get; private set; }

    private int NumberOfTraces
    {
        get => numberOfTraces;
        set
        {
            numberOfTraces = value;
        }
    }

    /// <summary>
    /// Scrolls move by whole multiples of this step, e.g. 250 columns for a set width of 500.
    /// </summary>
    private int ScrollAmountPerScroll => WidthSet / 2;

    private int StartXpositionForFirstTrace
    {
        get => startXpositionForFirstTrace;
        set
        {
            if( value != startXpositionForFirstTrace )
            {
                startXpositionForFirstTrace = value;
            }
        }
    }

    /// <summary>
    /// Pairs with ReleaseLock so a caller can hold the monitor across several calls, such as
    /// ClearCurrentStatus(true).
    /// </summary>
    public void AcquireLock()
    {
        Monitor.Enter( lockObject );
    }

    /// <summary>
    /// Pass true only while already holding the monitor through AcquireLock; the start column is
    /// not reset here.
    /// </summary>
    public void ClearCurrentStatus( bool lockAlreadyAcquired )
    {
        if( !lockAlreadyAcquired )
        {
            Monitor.Enter( lockObject );
        }

        StartTraceNumber = 1;
        NumberOfTraces = 0;
        Canvas.BitmapDirtyIndex = 1;

        if( !lockAlreadyAcquired )
        {
            Monitor.Exit( lockObject );
        }
    }

    public int GetXpositionForTrace( int traceNumber )
    {
        return traceNumber - StartTraceNumber + StartXpositionForFirstTrace;
    }

    public BitmapData LockAreaForNewTraces( int firstTraceNumber, int traces )
    {
        Monitor.Enter( lockObject );

        if( MainForm._debugLogLevel != 0 && ( MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents ) != 0 )
            Logger.WriteLog( LogLevelEnum.Info,
                $"Lock area for new traces. First trace:{firstTraceNumber}; count {traces}; next trace to plot:{NextTraceNumberToPlot}; Start trace in canvas:{StartTraceNumber}" );

        // A gap after the last plotted trace discards what is plotted and starts again with this
        // trace at column 0.
        if( firstTraceNumber > NextTraceNumberToPlot )
        {
            StartXpositionForFirstTrace = 0;
            NumberOfTraces = 0;
            StartTraceNumber = firstTraceNumber;
        }

        var area = new Rectangle( NumberOfTraces + StartXpositionForFirstTrace, 0, traces, Height );

        if( area.X + area.Width > TotalWidth )
        {
            // Rounds the overflow up to a whole step, e.g. area X 990 and width 20 on 1000 columns
            // overflows by 10, giving a scroll of 250.
            int scrollAmount = (area.X + area.Width - TotalWidth) / ScrollAmountPerScroll * ScrollAmountPerScroll +
                               ( (area.X + area.Width - TotalWidth) % ScrollAmountPerScroll == 0 ? 0 : ScrollAmountPerScroll );

            if( scrollAmount == 0 )
            {
                scrollAmount = ScrollAmountPerScroll;
            }

            if( MainForm._debugLogLevel != 0 && ( MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents ) != 0 )
                Logger.WriteLog( LogLevelEnum.Info,
                    $"Lock area for new traces (count {traces}): Scroll.Rc={area}; total width:{TotalWidth}, scroll amount:{scrollAmount}, Scroll amount per scroll:{ScrollAmountPerScroll}" );

            // A negative amount shifts the image left, dropping the oldest columns and advancing
            // StartTraceNumber.
            ScrollCanvas( -scrollAmount );
            if( scrollAmount < TotalWidth )
            {
                area.Offset( -scrollAmount, 0 );
                if( area.X < 0 )
                {
                    area.X = 0;
                }
            }
            else
            {
                // When the scroll is the whole canvas or more, writing starts at column 0 over the
                // full canvas width.
                area.X = 0;
                area.Width = Canvas.Width;
            }
        }

        // On success the monitor stays held until UnlockArea.
        BitmapData tile = Canvas.LockBits( area );
        if( tile == null )
        {
            Monitor.Exit( lockObject );
        }

        return tile;
    }

    public BitmapData LockAreaForExistingTraces( int startTraceNumber, int traces )
    {
        Monitor.Enter( lockObject );

        // Column of the requested trace; it is negative when the trace precedes those in the
        // canvas.
        var area = new Rectangle( startTraceNumber - StartTraceNumber + StartXpositionForFirstTrace, 0, traces, Height );

        if( MainForm._debugLogLevel != 0 && ( MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents ) != 0 )
            Logger.WriteLog( LogLevelEnum.Info, $"Lock area for existing traces:first trace:{startTraceNumber}; area:{area}" );

        int scrollAmount = 0;
        // A request at least as wide as the set width discards the canvas contents through the
        // reset below.
        if( traces >= WidthSet )
        {
            scrollAmount = TotalWidth;
        }
        else if( area.X < 0 )
        {
            if( area.X % ScrollAmountPerScroll == 0 )
            {
                scrollAmount = -area.X / ScrollAmountPerScroll * ScrollAmountPerScroll;
            }
            else
            {
                // Rounds up to a whole step, e.g. X -30 with step 250 gives (30 + 250) / 250 * 250
                // = 250, so the image shifts right by 250 and the area starts at column 220.
                scrollAmount = ( -area.X + ScrollAmountPerScroll ) / ScrollAmountPerScroll * ScrollAmountPerScroll;
            }

            if( scrollAmount < TotalWidth )
            {
                ScrollCanvas( scrollAmount );
                area.Offset( scrollAmount, 0 );
            }
        }
        else
        {
            if( area.X + area.Width > TotalWidth )
            {
                if( area.Width > TotalWidth )
                {
                    // Clips the area to the canvas width without scrolling.
                    area.Width -= area.Width - TotalWidth;
                }
                else
                {
                    // Overflow plus one, rounded up to a step, e.g. X 900 and width 150 on 1000
                    // columns gives 51, rounded up to 250, leaving the area at 650.
                    scrollAmount = area.X + area.Width + 1 - TotalWidth;

                    if( scrollAmount % ScrollAmountPerScroll == 0 )
                    {
                        scrollAmount = scrollAmount / ScrollAmountPerScroll * ScrollAmountPerScroll;
                    }
                    else
                    {
                        scrollAmount = ( scrollAmount + ScrollAmountPerScroll ) / ScrollAmountPerScroll * ScrollAmountPerScroll;
                    }

                    // Shrinks the scroll by whole steps so the area's start is not pushed past
                    // column 0.
                    while( area.X - scrollAmount < 0 )
                    {
                        scrollAmount -= ScrollAmountPerScroll;
                    }

                    if( scrollAmount < TotalWidth )
                    {
                        ScrollCanvas( -scrollAmount );
                        area.Offset( -scrollAmount, 0 );
                    }
                }
            }

            // A gap after the plotted traces discards the canvas contents through the reset below.
            if( startTraceNumber > NextTraceNumberToPlot )
            {
                scrollAmount = TotalWidth;
            }
        }

        // Reset: the requested trace becomes the first trace, at column 0.
        if( scrollAmount >= TotalWidth )
        {
            NumberOfTraces = 0;
            StartXpositionForFirstTrace = 0;
            StartTraceNumber = startTraceNumber;

            area.Offset( -area.X, 0 );

            if( area.Width < TotalWidth && NextXpositionWhereToPlot >= area.Width )
            {
                Canvas.Clear( new Rectangle( area.Width, 0, TotalWidth - area.Width, Height ), null, false );
            }
        }

        // Traces added to the left become the new first trace, e.g. start 100 at column 250 after
        // the scroll and request 70 gives start 70 at column 220.
        if( StartTraceNumber > startTraceNumber )
        {
            StartXpositionForFirstTrace -= StartTraceNumber - startTraceNumber;
            StartTraceNumber = startTraceNumber;
        }

        BitmapData tile = Canvas.LockBits( area );
        if( tile == null )
        {
            Monitor.Exit( lockObject );
        }

        return tile;
    }

    public int GetRadargramForCurrentTraces( Bitmap bmp, int startTrace, int traces )
    {
        lock( lockObject )
        {
            if( NumberOfTraces > 0 )
            {
                if( startTrace >= StartTraceNumber )
                {
                    // e.g. start trace 100 with 500 plotted and a request from 450 for 300 traces
                    // copies 150.
                    int availableNumberOfTraces = NumberOfTraces - (startTrace - StartTraceNumber);
                    int marksTraceCount = Math.Min( traces, availableNumberOfTraces );

                    if( marksTraceCount > 0 )
                    {
                        var area = new Rectangle( startTrace - StartTraceNumber + StartXpositionForFirstTrace, 0, marksTraceCount, Height );

                        Canvas.CopyBmpRegion( bmp, area );
                        return marksTraceCount;
                    }
                }
            }

            // Nothing to copy, so the dirty index is reset to 0.
            Canvas.BitmapDirtyIndex = 0;
        }

        return 0;
    }

    public void ReleaseLock()
    {
        Monitor.Exit( lockObject );
    }

    public void SaveBitmapToTempDir( string fileName )
    {
        string path = "c:\\temp\\" + fileName + ".bmp";
        Bitmap bitmap = Canvas.GetBitmapDirect();
        bitmap.Save( path );
    }

    public void SetPixel( int x, int y, Color colour )
    {
        Canvas.SetPixel( x, y, colour );
    }

    public void SetCompletedTraces( int count )
    {
        // A count of zero leaves the dirty index unchanged.
        if( count != 0 )
        {
            lock( lockObject )
            {
                // Called after UnlockArea; makes the written columns count as plotted and marks
                // the canvas changed.
                NumberOfTraces += count;
                Canvas.BitmapDirtyIndex++;
            }
        }
    }

    public void SetNewSize( int width, int height )
    {
        // Ignores non-positive heights and calls that change neither size.
        if( height > 0 && ( Canvas == null || height != Canvas.Height || width != WidthSet ) )
        {
            Monitor.Enter( lockObject );

            if( width < MinimumWidth )
            {
                width = MinimumWidth;
            }

            bool newCanvasRequired = false;

            if( WidthSet != width )
            {
                WidthSet = width;
                // Keeps twice the visible width so scrolling by half-width steps leaves earlier
                // traces in place.
                TotalWidth = (int)(width * 2d);
                newCanvasRequired = true;
            }

            if( Height != height )
            {
                Height = height;
                newCanvasRequired = true;
            }

            if( newCanvasRequired )
            {
                Canvas = new CommonControls.DirectBitmap( TotalWidth, height, Helper.PixelFormat );
            }

            // Every accepted call forgets the plotted traces, even when the bitmap is kept.
            StartTraceNumber = 1;
            numberOfTraces = 0;

            Monitor.Exit( lockObject );
        }
    }

    /// <summary>
    /// Ends the lock taken by a successful LockArea call.
    /// </summary>
    public void UnlockArea( BitmapData tile )
    {
        Canvas.UnlockBits( tile, false );

        Monitor.Exit( lockObject );
    }

    /// <summary>
    /// Positive amounts shift the image right and drop traces pushed past the right edge; negative
    /// amounts shift it left and drop traces pushed past column 0, updating the trace bookkeeping
    /// to match.
    /// </summary>
    private void ScrollCanvas( int amount )
    {
        Rectangle rc;
        int overhang = 0;

        if( MainForm._debugLogLevel != 0 && ( MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents ) != 0 )
            Logger.WriteLog( LogLevelEnum.Info,
                $"BEFORE: Scroll work canvas by {amount} px. Start trace:{StartTraceNumber}, Start X pos:{StartXpositionForFirstTrace}, Number of traces:{NumberOfTraces}" );

        if( amount > 0 )
        {
            rc = new Rectangle( 0, 0, TotalWidth - amount, Height );
            if( StartXpositionForFirstTrace + NumberOfTraces + amount > TotalWidth )
            {
                // Plotted columns pushed past the right edge, e.g. start column 0, 900 traces,
                // amount 250 on 1000 columns drops 150.
                overhang = amount - ( TotalWidth - ( StartXpositionForFirstTrace + NumberOfTraces ) );
            }
        }
        else
        {
            rc = new Rectangle( -amount, 0, TotalWidth + amount, Height );

            if( -amount - StartXpositionForFirstTrace > 0 )
            {
                // Columns pushed past column 0 are traces lost, so the first trace number advances
                // by the same count.
                overhang = -amount - StartXpositionForFirstTrace;
                StartTraceNumber += -amount - StartXpositionForFirstTrace;

                // If more columns would be dropped than traces are plotted, the scroll is
                // cancelled and nothing moves.
                if( numberOfTraces - overhang < 0 )
                {
                    StartTraceNumber -= overhang;
                    overhang = 0;
                    amount = 0;
                }
            }

            StartXpositionForFirstTrace += overhang;
        }

        if( amount != 0 )
        {
            NumberOfTraces -= overhang;
            StartXpositionForFirstTrace += amount;

            if( MainForm._debugLogLevel != 0 && ( MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents ) != 0 )
                Logger.WriteLog( LogLevelEnum.Info,
                    $"--AFTER: Scroll work canvas by {amount} px. Start trace:{StartTraceNumber}, Start X pos:{StartXpositionForFirstTrace}, Number of traces:{NumberOfTraces}" );

            // Copies the kept band so that it starts at column amount for a right shift, or column
            // 0 for a left shift.
            Canvas.MoveBmpRegion( rc, new Point( amount > 0 ? amount : 0, 0 ) );
        }
    }
}
