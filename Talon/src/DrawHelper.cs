/*
 * Hands out one SolidBrush per colour from a static cache of weak references. Unused brushes can
 * therefore be collected and are rebuilt on the next request for that colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Talon
{
    public static class DrawHelper
    {
        #region Methods

        public static Brush GetBrush(Color color)
        {
            if (!CachedBrushes.ContainsKey(color)) CachedBrushes.Add(color, new WeakReference<Brush>(new SolidBrush(color)));

            Brush brush;
            // The first call stores the new brush only weakly, so it may already be gone here. In
            // that case a new brush replaces the dead reference, and that new brush is the one
            // returned.
            if (!CachedBrushes[color].TryGetTarget(out brush)) CachedBrushes[color] = new WeakReference<Brush>(brush = new SolidBrush(color));

            return brush;
        }

        #endregion Methods

        #region Fields

        private static readonly Dictionary<Color, WeakReference<Brush>> CachedBrushes = new Dictionary<Color, WeakReference<Brush>>();

        #endregion Fields
    }
}
