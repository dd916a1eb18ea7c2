namespace QuadaLor.Core
{
    /// <summary>
    /// A single measured line of the project.
    /// </summary>
    public interface ISwath

    {
        /// <summary>
        /// Display name of the swath.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Length formatted as display text; LengthOfSwath holds the numeric value.
        /// </summary>
        string Length { get; set; }

        /// <summary>
        /// Gets or sets the length of swath.
        /// </summary>
        double LengthOfSwath { get; set; }

        /// <summary>
        /// Gets the index of the swath in this project
        /// </summary>
        int SwathNumber { get; }

        /// <summary>
        /// Whether the swath is selected for use, such as for deleting or processing.
        /// </summary>
        bool Use { get; set; }
    }
}
