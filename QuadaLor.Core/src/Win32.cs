/*
 * P/Invoke wrappers for user32 SendMessage and PostMessage, plus helpers that turn a window's
 * redrawing off and on by posting WM_SETREDRAW with 0 or 1.
 */
using System;
using System.Runtime.InteropServices;

namespace QuadaLor.Core
{
    public static class Win32
    {
        public const int WM_SETREDRAW = 11;

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void SuspendPainting(IntPtr hWnd)
        {
            // PostMessage queues the message and returns at once, so painting stops only when the
            // window's thread handles it. The return value is discarded.
            _ = PostMessage(hWnd, WM_SETREDRAW, (IntPtr)0, IntPtr.Zero);
        }

        public static void ResumePainting(IntPtr hWnd)
        {
            _ = PostMessage(hWnd, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
        }
    }
}
