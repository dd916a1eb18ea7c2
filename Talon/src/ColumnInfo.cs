/*
 * Describes a column by type, width and tooltip; the constructor leaves Left at zero until set.
 */
namespace Talon
{
    public class ColumnInfo
    {
        public ColumnTypeEnum ColumnType;
        public int Left;
        public string TooltipText;
        public int Width;

        public ColumnInfo(ColumnTypeEnum columnType, int width, string tooltipText)
        {
            this.ColumnType = columnType;
            this.Width = width;
            this.TooltipText = tooltipText;
        }
    }
}
