// Stand-in for DevExpress.Utils.Extensions.EnumerableExtensions (DevExpress WinForms, not served by
// any package registry): ForEach over a sequence, which MainForm calls on a dictionary.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
                action(item);
        }
    }
}
