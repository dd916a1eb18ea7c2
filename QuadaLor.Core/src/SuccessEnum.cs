namespace QuadaLor.Core
{
    /// <summary>
    /// OkButEmpty and NotAllPropertiesCouldBeRead are partial outcomes and are neither Ok nor
    /// Error.
    /// </summary>
    public enum SuccessEnum
    {
        Ok = 0,
        Warning = 1,
        Error = 2,
        OkButEmpty = 3,
        NotAllPropertiesCouldBeRead = 4,
        /// <summary>
        /// No outcome yet (MeasureEventArgs.ResultState takes the first outcome written after it).
        /// </summary>
        NotSet = -1,
    }
}
