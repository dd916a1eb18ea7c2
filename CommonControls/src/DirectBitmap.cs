/*
 * Wraps a GDI+ bitmap with a managed byte buffer so pixels can be edited in bulk and copied back,
 * while one monitor serializes access between threads. Byte-level edits follow a fixed order:
 * LockBits takes the monitor, locks a canvas region and copies its rows into the buffer. SetPixel,
 * Clear, MergeBitmap or MoveBmpRegion then change the buffer, and UnlockBits writes the rows back,
 * unlocks the canvas and normally releases the monitor. Most shape and text drawing instead goes
 * through a Graphics on the canvas under the same monitor. Most modifying calls raise
 * BitmapDirtyIndex, and GetBitmap resets it to zero when it copies the canvas out.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using QuadaLor.Core;

namespace CommonControls
{
    public class DirectBitmap : IDisposable
    {
        /// <summary>
        /// The GDI+ bitmap holding the image; SetSize replaces it with a new instance whenever the
        /// size changes.
        /// </summary>
        private Bitmap _canvas;
        /// <summary>
        /// Bytes per pixel used for buffer offsets; SetSize recomputes it from _pixelFormat during
        /// construction, so it becomes 1, 3 or 4 before any pixel access.
        /// </summary>
        private int _bytesPerPixel = 8;

        #region 'Private Fields'
        /// <summary>
        /// Assigned only in the constructor; every canvas lock and every new canvas uses this
        /// format, so buffer bytes are laid out in it.
        /// </summary>
        private readonly PixelFormat _pixelFormat = PixelFormat.Format32bppArgb;
        /// <summary>
        /// Monitor guarding the canvas and the shared buffer; Monitor is re-entrant, so a thread
        /// already holding it can call the locking methods again, but each Enter needs its own
        /// Exit.
        /// </summary>
        private readonly object _bitmapLock = new();
        #endregion

        #region 'Public Members'
        /// <summary>
        /// Stored from the constructor's channelIndex argument, -1 when none is given.
        /// </summary>
        public int ChannelIndex;
        /// <summary>
        /// Change counter raised with Interlocked.Increment by modifying calls and reset to 0 by
        /// GetBitmap, so a nonzero value means the canvas changed since the last copy; it is a
        /// field so it can be passed by ref to Interlocked.
        /// </summary>
        public int BitmapDirtyIndex;
        #endregion

        #region 'Lock Mode Members'
        /// <summary>
        /// Lock mode state set by LockBits and read by SetPixel and UnlockBits; it is shared by all
        /// callers, so only one region can be locked at a time.
        /// </summary>
        private BitmapData _lockedBitmapData = null;
        /// <summary>
        /// Sized in SetSize to Stride times Height of the full canvas, so it can hold any locked
        /// region; its row pitch is the Stride of the current lock, with index 0 at the region's
        /// top-left pixel.
        /// </summary>
        private byte[] _lockedPixels = null;
        private Rectangle _lockedArea;
        #endregion

        #region 'Reusable objects'
        //Reusable objects
        public Pen LinePen = new(new SolidBrush(Color.DarkGray));
        #endregion

        #region 'Public Api'
        /// <summary>
        /// Only 8, 24 and 32 bit formats pass the switch: Format24bppRgb gives 24 and is accepted,
        /// while a 16 bit format is logged and throws. SetSize creates the canvas, and
        /// fillBackground then paints the whole area white through Clear.
        /// </summary>
        public DirectBitmap(int width, int height, PixelFormat pixelFormat = PixelFormat.Format32bppArgb, bool fillBackground = false, int channelIndex = -1)
        {
            ChannelIndex = channelIndex;
            switch (Image.GetPixelFormatSize(pixelFormat))
            {
                case 8:
                case 24:
                case 32:
                    this._pixelFormat = pixelFormat;
                    this.SetSize(width, height);
                    if (fillBackground)
                        this.Clear(Rectangle.Empty);
                    break;

                default:
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("The {0} is not a supported image format for the direct bitmap class! It must be 8, 24 or 32 bits.", pixelFormat));
                    throw new Exception("Not supported bitmap format for the direct bitmap class. It must be 8,24 or 32 bits!");
            }
        }

        public bool Disposed
        {
            get;
            private set;
        }

        public int Height
        {
            get;
            private set;
        }

        public int Width
        {
            get;
            private set;
        }

        /// <summary>
        /// Built on each call from the current Width and Height, with its origin at 0,0.
        /// </summary>
        public Rectangle Area
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }

        /// <summary>
        /// Blocks until the monitor is free and returns whether it was taken; a true result must be
        /// matched by ReleaseLock on the same thread, and it is what lockAlreadyAcquired on the
        /// drawing methods refers to.
        /// </summary>
        public bool AcquireLock()
        {
            bool lockTaken = false;
            Monitor.Enter(this._bitmapLock, ref lockTaken);
            return lockTaken;
        }

        /// <summary>
        /// Writes three color bytes per pixel in buffer order, so for 24 and 32 bit formats
        /// color[0] lands in the blue byte and a 32 bit pixel's fourth byte is left as it was; 8
        /// bit pixels get only color[0]. An empty rect means the whole canvas, and a null color
        /// means 255,255,255, which is white. Without lockedBits the method locks and unlocks the
        /// region itself; with them the caller's lock and coordinates are used as they are and
        /// nothing is written back here.
        /// </summary>
        public void Clear(Rectangle rect, BitmapData lockedBits = null, bool keepBitmapLockedAfterClear = false, byte[] color = null)
        {
            if (rect == Rectangle.Empty)
                rect = new Rectangle(0, 0, Width, Height);
            BitmapData bits = lockedBits == null ? this.LockBits(rect) : lockedBits;
            // The buffer starts at the locked region's top-left pixel, so a self-locked rect is
            // moved to the origin: rect 10,20,5,3 becomes 0,0,5,3, and row j starts at j times
            // Stride.
            if (lockedBits == null)
                rect.Offset(-rect.X, -rect.Y);
            int bytesPerPixel = Image.GetPixelFormatSize(_canvas.PixelFormat) / 8;

            if (color == null)
                color = new byte[] { 255, 255, 255 };

            int i, j;
            for (j = rect.Y; j < rect.Bottom; j++)
            {
                int start = j * bits.Stride;
                int offset = rect.X * bytesPerPixel;
                for (i = rect.X; i < rect.Right; i++)
                {
                    _lockedPixels[start + offset] = color[0];
                    if (bytesPerPixel > 1)
                    {
                        _lockedPixels[start + offset + 1] = color[1];
                        _lockedPixels[start + offset + 2] = color[2];
                    }
                    offset += bytesPerPixel;
                }
            }
            // With keepBitmapLockedAfterClear true the monitor stays held after the write-back, so
            // the caller must end with ReleaseLock.
            if (lockedBits == null)
                UnlockBits(bits, keepBitmapLockedAfterClear);
            Interlocked.Increment(ref BitmapDirtyIndex);
        }

        /// <summary>
        /// Copies srcRect into the top-left of destBmp as raw rows of bytes per pixel times Width,
        /// so destBmp must be at least srcRect's size and share this canvas's byte layout. Reading
        /// goes through LockBits, and the final UnlockBits writes the unchanged buffer back, raises
        /// the dirty counter and releases the monitor.
        /// </summary>
        public void CopyBmpRegion(Bitmap destBmp, Rectangle srcRect)
        {
            if (srcRect.X < 0 || srcRect.Y < 0 ||
               srcRect.X + srcRect.Width > Width || srcRect.Y + srcRect.Height > Height)
            {
                throw new ArgumentException("Source rectangle isn't within the image bounds.");
            }
            BitmapData data = LockBits(srcRect);
            BitmapData destData = destBmp.LockBits(new Rectangle(0, 0, srcRect.Width, srcRect.Height), ImageLockMode.WriteOnly, destBmp.PixelFormat);
            int bytesPerPixel = Image.GetPixelFormatSize(data.PixelFormat) / 8;
            for (int j = 0; j < srcRect.Height; j++)
            {
                int srcStart = j * data.Stride, destStart = j * destData.Stride;
                Marshal.Copy(this._lockedPixels, srcStart, new IntPtr(destData.Scan0.ToInt64() + destStart), bytesPerPixel * srcRect.Width);
            }
            UnlockBits(data);
            destBmp.UnlockBits(destData);
        }

        /// <summary>
        /// Takes the monitor unless the caller passes lockAlreadyAcquired as true after
        /// AcquireLock; a null brush becomes a solid brush in LinePen's colour.
        /// </summary>
        public void FillCircle(Rectangle rc, bool lockAlreadyAcquired, Brush brush = null)
        {
            bool lockTaken = false;
            if (!lockAlreadyAcquired)
                Monitor.Enter(this._bitmapLock, ref lockTaken);
            using (var graphics = Graphics.FromImage(this._canvas))
            {
                graphics.FillEllipse(brush ?? new SolidBrush(LinePen.Color), rc);
            }
            if (!lockAlreadyAcquired && lockTaken)
                Monitor.Exit(this._bitmapLock);

            Interlocked.Increment(ref BitmapDirtyIndex);
        }

        /// <summary>
        /// Draws on a Graphics from GetGraphics without taking the monitor or raising the dirty
        /// counter, so both are left to the caller.
        /// </summary>
        public void FillPath(Brush brush, GraphicsPath path)
        {
            GetGraphics().FillPath(brush, path);
        }

        /// <summary>
        /// Only y2 is clamped, to Height - 1: with Height 100, a y2 of 150 draws to 99. Draws on
        /// the given graphics without locking or marking the bitmap dirty, and a null pen means
        /// LinePen.
        /// </summary>
        public void DrawLine(int x1, int y1, int x2, int y2, Graphics graphics, Pen pen = null)
        {
            graphics.DrawLine(pen ?? LinePen, x1, y1, x2, y2 >= this.Height ? this.Height - 1 : y2);
        }

        /// <summary>
        /// Static and does not touch the canvas; when filled, a new solid brush in the pen's colour
        /// fills the polygon instead of outlining it.
        /// </summary>
        public static void DrawPolygon(Pen pen, Graphics graphics, Point[] points, bool filled = false)
        {
            if (filled)
                graphics.FillPolygon(new SolidBrush(pen.Color), points);
            else
                graphics.DrawPolygon(pen, points);
        }

        /// <summary>
        /// Same locking pattern as FillCircle; a null pen means LinePen.
        /// </summary>
        public void DrawRectangle(Rectangle rc, bool lockAlreadyAcquired, Pen pen = null)
        {
            bool lockTaken = false;
            if (!lockAlreadyAcquired)
                Monitor.Enter(this._bitmapLock, ref lockTaken);
            using (var graphics = Graphics.FromImage(this._canvas))
            {
                graphics.DrawRectangle(pen ?? LinePen, rc);
            }
            if (!lockAlreadyAcquired && lockTaken)
                Monitor.Exit(this._bitmapLock);
            Interlocked.Increment(ref BitmapDirtyIndex);
        }

        public void FillRectangle(Brush brush, Rectangle rc, bool lockAlreadyAcquired)
        {
            bool lockTaken = false;
            if (!lockAlreadyAcquired)
                Monitor.Enter(this._bitmapLock, ref lockTaken);
            using (var graphics = Graphics.FromImage(this._canvas))
            {
                graphics.FillRectangle(brush, rc);
            }
            if (!lockAlreadyAcquired && lockTaken)
                Monitor.Exit(this._bitmapLock);
            Interlocked.Increment(ref BitmapDirtyIndex);
        }

        /// <summary>
        /// With no Graphics given, the text is drawn on the canvas between AcquireLock and
        /// ReleaseLock; with one given, it is drawn there directly without locking, and a null
        /// format selects the overload without a StringFormat. Neither path raises the dirty
        /// counter.
        /// </summary>
        public void DrawString(string text, Font font, Brush textBrush, PointF pt, StringFormat format = null, Graphics g = null)
        {
            if (g == null)
            {
                if (AcquireLock())
                {
                    using (var graphics = Graphics.FromImage(this._canvas))
                    {
                        graphics.DrawString(text, font, textBrush, pt, format);
                    }
                    ReleaseLock();
                    return;
                }
            }
            else if (format == null)
                g.DrawString(text, font, textBrush, pt);
            else
                g.DrawString(text, font, textBrush, pt, format);
        }

        /// <summary>
        /// Same as the PointF overload, but the text is laid out within rect.
        /// </summary>
        public void DrawString(string text, Font font, Brush textBrush, RectangleF rect, StringFormat format = null, Graphics graphics = null)
        {
            if (graphics == null)
            {
                if (AcquireLock())
                {
                    using (var graphics2 = Graphics.FromImage(this._canvas))
                    {
                        graphics2.DrawString(text, font, textBrush, rect, format);
                    }
                    ReleaseLock();
                    return;
                }
            }
            else if (format == null)
                graphics.DrawString(text, font, textBrush, rect);
            else
                graphics.DrawString(text, font, textBrush, rect, format);
        }

        /// <summary>
        /// Each call creates a new Graphics bound to the current canvas, which the caller owns and
        /// disposes.
        /// </summary>
        public Graphics GetGraphics()
        {
            return Graphics.FromImage(this._canvas);
        }

        /// <summary>
        /// Must be called by the thread that took the monitor; Monitor.Exit throws
        /// SynchronizationLockException otherwise.
        /// </summary>
        public void ReleaseLock()
        {
            Monitor.Exit(this._bitmapLock);
        }

        /// <summary>
        /// Reallocates only when there is no canvas yet or the size differs, so repeating the
        /// current size changes nothing. The canvas is locked once just to read its Stride, which
        /// GDI+ pads to a multiple of four bytes: width 10 at 24 bits gives 30 bytes padded to 32,
        /// and the buffer gets Stride times Height bytes.
        /// </summary>
        public void SetSize(int width, int height)
        {
            bool lockTaken = false;
            Monitor.Enter(this._bitmapLock, ref lockTaken);
            if (lockTaken)
            {
                if (this._canvas == null || width != Width || height != Height)
                {
                    Width = width;
                    Height = height;
                    _bytesPerPixel = Image.GetPixelFormatSize(this._pixelFormat) / 8;
                    this._canvas = new Bitmap(width, height, this._pixelFormat);
                    var data = this._canvas.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.WriteOnly, this._pixelFormat);
                    int size = data.Stride * this.Height;
                    this._lockedPixels = new byte[size];
                    this._canvas.UnlockBits(data);
                    Interlocked.Increment(ref BitmapDirtyIndex);
                }
                Monitor.Exit(this._bitmapLock);
            }
        }

        /// <summary>
        /// Valid only between LockBits and UnlockBits; x and y are canvas coordinates translated by
        /// the locked area's origin. With area 100,50 locked at 32 bits, pixel 103,52 sits at 3
        /// times 4 plus 2 times Stride. Bytes go in blue, green, red, alpha order, as GDI+ lays
        /// these formats out in memory. An 8 bit format gets only the blue component, and the
        /// change reaches the canvas at UnlockBits.
        /// </summary>
        public void SetPixel(int x, int y, Color colour)
        {
            int x1 = (x - this._lockedArea.Left) * _bytesPerPixel + (y - this._lockedArea.Top) * this._lockedBitmapData.Stride;

            if (this._bytesPerPixel == 4)
            {
                this._lockedPixels[x1] = colour.B;
                this._lockedPixels[x1 + 1] = colour.G;
                this._lockedPixels[x1 + 2] = colour.R;
                this._lockedPixels[x1 + 3] = colour.A;
            }
            else if (_bytesPerPixel == 3)
            {
                this._lockedPixels[x1] = colour.B;
                this._lockedPixels[x1 + 1] = colour.G;
                this._lockedPixels[x1 + 2] = colour.R;
            }
            else if (this._bytesPerPixel == 1)
                this._lockedPixels[x1] = colour.B;
        }
        #endregion

        #region 'IDisposable'
        /// <summary>
        /// As an explicit interface implementation it is reached through an IDisposable reference
        /// or a using statement; the Disposed flag makes repeat calls do nothing, and only the
        /// canvas is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (Disposed)
                return;
            Disposed = true;
            _canvas?.Dispose();
        }
        #endregion

        #region 'Get Methods'
        /// <summary>
        /// Copies the whole canvas into destination, or into a new 32 bit ARGB bitmap of the
        /// current size, as one raw block of Stride times Height bytes under the monitor;
        /// destination must be at least Width by Height. It reads the canvas itself, so buffer
        /// edits show only after UnlockBits. Failures while locking or copying into the destination
        /// are swallowed and the bitmap is still returned, and resetting the dirty counter marks
        /// this copy as current.
        /// </summary>
        public Bitmap GetBitmap(Bitmap destination = null)
        {
            var bmp = destination ?? new Bitmap(this.Width, this.Height);

            bool lockFlag = false;
            Monitor.Enter(this._bitmapLock, ref lockFlag);

            var r = new Rectangle(0, 0, this.Width, this.Height);
            var data = this._canvas.LockBits(r, ImageLockMode.ReadOnly, this._pixelFormat);
            try
            {
                var bData = bmp.LockBits(r, ImageLockMode.WriteOnly, this._pixelFormat);
                try
                {
                    CopyMemory(bData.Scan0, data.Scan0, (uint)(data.Stride * data.Height));
                }
                finally
                {
                    bmp.UnlockBits(bData);
                }
            }
            catch (Exception) { }
            finally
            {
                this._canvas.UnlockBits(data);
            }

            Interlocked.Exchange(ref this.BitmapDirtyIndex, 0);

            Monitor.Exit(this._bitmapLock);
            return bmp;
        }

        /// <summary>
        /// Returns the live canvas rather than a copy and takes no monitor; SetSize replaces the
        /// canvas on a resize, so a held reference then points at the old bitmap.
        /// </summary>
        public Bitmap GetBitmapDirect()
        {
            return this._canvas;
        }

        /// <summary>
        /// Takes the monitor, which stays held after a successful lock until UnlockBits, then locks
        /// rc on the canvas and copies its rows into the buffer. If rc extends past the right edge,
        /// the monitor is released and null is returned. A full-width region is copied in one block
        /// and a narrower one row by row, Width times bytes per pixel each (40 bytes for width 10
        /// at 32 bits), with both positions advancing by Stride.
        /// </summary>
        public BitmapData LockBits(Rectangle rc)
        {
            bool lockTaken = false;
            Monitor.Enter(this._bitmapLock, ref lockTaken);
            if (lockTaken)
            {
                this._lockedArea = rc;
                if (rc.Left >= 0 && rc.Top >= 0)
                {
                    if (rc.Right > this.Width)
                    {
                        Monitor.Exit(this._bitmapLock);
                        this._lockedBitmapData = null;
                    }
                    else
                    {
                        this._lockedBitmapData = this._canvas.LockBits(rc, ImageLockMode.WriteOnly, this._pixelFormat);
                        if (rc.Width == this._canvas.Width)
                            Marshal.Copy(this._lockedBitmapData.Scan0, this._lockedPixels, 0, this._lockedBitmapData.Stride * rc.Height);
                        else
                        {
                            IntPtr ptr = this._lockedBitmapData.Scan0;
                            int xx = 0;
                            for (int y = 0; y < this._lockedArea.Height; y++)
                            {
                                Marshal.Copy(ptr, this._lockedPixels, xx, rc.Width * _bytesPerPixel);
                                xx += this._lockedBitmapData.Stride;
                                ptr = IntPtr.Add(ptr, this._lockedBitmapData.Stride);
                            }
                        }
                    }
                }
            }
            return this._lockedBitmapData;
        }

        /// <summary>
        /// Measures with a temporary Graphics on the canvas and takes no monitor.
        /// </summary>
        public SizeF MeasureString(string text, Font font)
        {
            SizeF size;
            using (var graphics = Graphics.FromImage(_canvas))
            {
                size = graphics.MeasureString(text, font);
                graphics.Dispose();
            }
            return size;
        }

        /// <summary>
        /// Copies a destination-sized block of bmp, starting at srcLocation, into destination on
        /// this canvas. bmp is locked whole and read in this canvas's pixel format, and row j is
        /// read from row j plus srcLocation.Y at byte offset srcLocation.X times bytes per pixel:
        /// srcLocation 5,2 at 32 bits starts row 0 at 2 times the source Stride plus 20. bmp must
        /// therefore reach at least srcLocation plus destination's size, and UnlockBits writes the
        /// rows back and releases the monitor.
        /// </summary>
        public void MergeBitmap(Bitmap bmp, Point srcLocation, Rectangle destination)
        {
            if (destination.X < 0 ||
               destination.Y < 0 ||
               destination.X + destination.Width > this.Width ||
               destination.Y + destination.Height > this.Height)
            {
                throw new ArgumentException("Destination rectangle isn't within the image bounds.");
            }
            BitmapData tile = this.LockBits(destination);
            Rectangle rc = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData data = bmp.LockBits(rc, ImageLockMode.ReadOnly, this._pixelFormat);
            for (int j = 0; j < tile.Height; j++)
            {
                int srcStart = (j + srcLocation.Y) * data.Stride + srcLocation.X * _bytesPerPixel;
                int destStart = j * tile.Stride;
                Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + srcStart), this._lockedPixels, destStart, _bytesPerPixel * destination.Width);
            }
            bmp.UnlockBits(data);
            UnlockBits(tile);
        }

        /// <summary>
        /// Moves srcRect so its top-left lands at destLocation and clears the vacated strips to
        /// white. The whole canvas is locked so buffer offsets equal canvas offsets, and rows are
        /// read from the locked bitmap memory but written into the buffer, so an overlapping move
        /// still reads the unmoved pixels.
        /// </summary>
        public void MoveBmpRegion(Rectangle srcRect, Point destLocation)
        {
            BitmapData data = LockBits(new Rectangle(Point.Empty, new Size(Width, Height)));

            if (srcRect.X < 0 || srcRect.Y < 0 ||
               srcRect.X + srcRect.Width > Width || srcRect.Y + srcRect.Height > Height)
            {
                throw new ArgumentException("Source rectangle isn't within the image bounds.");
            }
            if (destLocation.X < 0 || destLocation.X > Width || destLocation.Y < 0 || destLocation.Y > Height)
            {
                throw new ArgumentException("Destination must be within the image.");
            }
            // Clips the copy on the right: a 50-wide srcRect moved to x 980 on a 1000-wide canvas
            // keeps 20 columns; rows are clipped the same way at the bottom.
            if (srcRect.Width + destLocation.X > Width)
                srcRect.Width = this.Width - destLocation.X;

            // Integer division drops row padding: Stride 32 over width 10 gives 3.
            int bytesPerPixel = data.Stride / data.Width;
            int srcStart, destStart;
            int rows = (destLocation.Y + srcRect.Height <= this.Height ? srcRect.Height : this.Height - destLocation.Y);
            for (int j = 0; j < rows; j++)
            {
                srcStart = (srcRect.Y + j) * data.Stride + srcRect.X * bytesPerPixel;
                destStart = (destLocation.Y + j) * data.Stride + destLocation.X * bytesPerPixel;
                Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + srcStart), this._lockedPixels, destStart, bytesPerPixel * srcRect.Width);
            }
            // rc describes the uncovered strips: moving 10,10,50,40 right to 20,10 yields the
            // 10-column strip at x 10, moving it left to 0,10 yields x 50 with width 10, and a
            // zero vertical shift gives height 0, so the second Clear writes nothing.
            Rectangle rc = srcRect;
            if (destLocation.X < srcRect.X)
                rc.X = srcRect.Right + (destLocation.X - srcRect.X);
            else
                rc.X = srcRect.X;
            if (destLocation.Y < srcRect.Y)
                rc.Y = srcRect.Bottom + (destLocation.Y - srcRect.Y);
            else
                rc.Y = srcRect.Y;
            rc.Width = Math.Abs(destLocation.X - srcRect.X);
            rc.Height = Math.Abs(destLocation.Y - srcRect.Y);
            // These Clear calls reuse the full-canvas lock, so they neither lock nor write back;
            // the final UnlockBits writes the whole buffer back and releases the monitor.
            Clear(new Rectangle(rc.X, srcRect.Y, rc.Width, srcRect.Height), data);
            Clear(new Rectangle(srcRect.X, rc.Y, srcRect.Width, rc.Height), data);
            UnlockBits(data);
        }
        #endregion

        #region 'Private Utility Methods'
        /// <summary>
        /// P/Invoke of the Windows RtlCopyMemory routine; count is in bytes.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlCopyMemory", SetLastError = false)]
        private static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>
        /// Writes the buffer back into the locked region with the same full-width or row-by-row
        /// split as LockBits, unlocks the canvas and raises the dirty counter. Errors are logged
        /// rather than thrown, and the finally block still releases the monitor unless
        /// keepBitmapLockedAfterClear is true, in which case the caller ends with ReleaseLock.
        /// </summary>
        public void UnlockBits(BitmapData tile, bool keepBitmapLockedAfterClear = false)
        {
            try
            {
                var ptr = tile.Scan0;
                if (this._lockedArea.Width == this.Width)
                    Marshal.Copy(this._lockedPixels, 0, ptr, tile.Stride * this._lockedArea.Height);
                else
                {
                    ptr = tile.Scan0;
                    int xx = 0;
                    for (int y = 0; y < this._lockedArea.Height; y++)
                    {
                        Marshal.Copy(this._lockedPixels, xx, ptr, this._lockedArea.Width * _bytesPerPixel);
                        xx += tile.Stride;
                        ptr = IntPtr.Add(ptr, tile.Stride);
                    }
                }
                this._canvas.UnlockBits(tile);
                tile = null;
                Interlocked.Increment(ref this.BitmapDirtyIndex);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, "h", ex);
            }
            finally
            {
                if (keepBitmapLockedAfterClear == false)
                    Monitor.Exit(this._bitmapLock);
            }
        }
        #endregion
    }
}
