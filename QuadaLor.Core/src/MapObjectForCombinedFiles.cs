namespace QuadaLor.Core
{
    /// <summary>
    /// This class adds an additional member to the base MapObject class that
    /// is specific to MapObjects within combined files
    /// </summary>
    public class MapObjectForCombinedFiles : MapObject
    {
        /// <summary>
        /// Swath number of the swath in which this MapObject is located
        /// </summary>
        public int SwathNumber;

        /// <summary>
        /// The distance in meters of this MapObject from the start of the
        /// swath in which it is located
        /// </summary>
        public double DistanceFromSwathStart;

        /// <summary>
        /// Constructor taking a feature code and object name
        /// </summary>
        /// <param name="featureCode">Feature code</param>
        /// <param name="objectName">Object name</param>
        public MapObjectForCombinedFiles(string featureCode, string objectName) : base(featureCode, objectName)
        {
        }
    }
}
