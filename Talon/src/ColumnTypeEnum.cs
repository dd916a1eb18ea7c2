namespace Talon
{
    /// <summary>
    /// ColumnType
    /// </summary>
    public enum ColumnTypeEnum
    {
        /// <summary>
        /// Nothing
        /// </summary>
        None,

        /// <summary>
        /// Row (index)
        /// </summary>
        Row,

        /// <summary>
        /// Marker
        /// </summary>
        Marker,

        /// <summary>
        /// X coordinate
        /// </summary>
        X,

        /// <summary>
        /// Y coordinate
        /// </summary>
        Y,

        /// <summary>
        /// Local X coordinate
        /// </summary>
        LocalX,

        /// <summary>
        /// Local Y coordinate
        /// </summary>
        LocalY,

        /// <summary>
        /// Treshold
        /// </summary>
        Treshold,

	    /// <summary>
	    /// Depth, EmDepth and Velocity are added last so the numbers of the earlier values stay the
	    /// same; inserting before them would change stored or compared values.
	    /// </summary>
	    Depth,
        EmDepth,
        Velocity,
    }
}
