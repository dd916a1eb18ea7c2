/*
 * Provides a grid-column collection extension that adds a column at a chosen visible position,
 * shifting the columns after it.
 */
using DevExpress.XtraGrid.Columns;
using System.Linq;

namespace CommonControls
{
    public static class Extensions
    {
        public static void InsertVisibleColumn(this GridColumnCollection columns, string insertBeforeColumnFieldName, GridColumn newColumn)
        {
            var insertBeforeColumn = columns.FirstOrDefault(c => c.FieldName == insertBeforeColumnFieldName);
            // Hidden columns have a negative VisibleIndex, so they count as no match and are never
            // shifted.
            if (insertBeforeColumn != null && insertBeforeColumn.VisibleIndex >= 0)
            {
                newColumn.VisibleIndex = insertBeforeColumn.VisibleIndex;
                foreach(GridColumn col in columns)
                {
                    // Example: inserting before a column at index 2 moves the columns at 2, 3 and
                    // 4 to 3, 4 and 5; newColumn is not yet in the collection, so it is not
                    // shifted itself.
                    if (col.VisibleIndex >= newColumn.VisibleIndex)
                    {
                        col.VisibleIndex++;
                    }
                }
            }
            else
            {
                // If no visible column matches, the column is placed after the last by using the
                // collection count.
                newColumn.VisibleIndex = columns.Count;
            }
            columns.Add(newColumn);
        }
    }
}
