namespace RaptorData
{
    /// <summary>
    /// How much of a KEY:VALUE settings file ReadSettingsFile parses.
    /// </summary>
    internal enum ReadSettingFileMode
    {
        /// <summary>The whole file at once.</summary>
        All,
        /// <summary>Only the first line.</summary>
        FirstRow,
        /// <summary>Line by line, stopping at the first line that cannot be read or parsed.</summary>
        UntilError,
    }

    /// <summary>
    /// Result codes of reading project settings, in ResultStatus's warning range (1-99).
    /// </summary>
    public enum SettingsReadCodesEnum
    {
        /// <summary>
        /// The project directory holds no project files yet (a new project), or settings but no
        /// swath data.
        /// </summary>
        NoFilesToRead = 2,
    }

    /// <summary>
    /// What a project is measured for; written as PURPOSE in the project settings file.
    /// </summary>
    public enum ProjectPurpose
    {
        ReceiverMeasure,
    }

    /// <summary>
    /// A sample of a trace with its index, its magnitude and its signed value (FindPeak).
    /// </summary>
    internal struct IndexedSampleMagnitude<TIndex, TMagnitude, TValue>
    {
        public IndexedSampleMagnitude(TIndex index, TMagnitude magnitude, TValue value)
        {
            Index = index;
            Magnitude = magnitude;
            Value = value;
        }

        public TIndex Index;
        public TMagnitude Magnitude;
        public TValue Value;
    }

    /// <summary>
    /// A sample of a trace with its index and its value (FindPeak).
    /// </summary>
    internal struct IndexedSample<TIndex, TValue>
    {
        public IndexedSample(TIndex index, TValue value)
        {
            Index = index;
            Value = value;
        }

        public TIndex Index;
        public TValue Value;
    }
}
