namespace RaptorData
{
    // Here we have an enum that can be used to tell which type of data is to be handled, both
    // when writing the data to combined data and when reading it.
    public enum CombinedDataTypeEnum
    {
        /// <summary>
        /// Selects which section of combined data a write or read applies to.
        /// </summary>
        Header,
        TraceAndTimeData,
        TraceData,
        ReferencePointsPositionInfo,
        MapObjects
    }
}
