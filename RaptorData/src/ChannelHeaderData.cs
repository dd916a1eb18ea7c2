namespace RaptorData {
    /// <summary>
    /// Data describing the channel configuration
    /// </summary>
    public class ChannelHeaderData {
        /// <summary>
        /// The serial number of the Antenna being used
        /// </summary>
        public string AntennaSerial;
        /// <summary>
        /// A struct containing the streaming channel data
        /// </summary>
        public ChannelData ChannelData;
        /// <summary>
        /// Soil Velocity
        /// </summary>
        public double SoilVelocity;
        /// <summary>
        /// Count of channels
        /// </summary>
        public int ChannelCount = 0;

		/// <summary>
		/// Whether the file header contents are valid
		/// </summary>
		public QuadaLor.Core.SuccessEnum DataValidationStatus;
		/// <summary>
		/// A message describing the DataValidationStatus
		/// </summary>
		public string DataValidationStatusMessage;
		/// <summary>
		/// The data depth measurements
		/// </summary>
		public double MeasureDepth;
		/// <summary>
		/// The length of the swath prod5 file
		/// </summary>
		public double SwathLength = 0.0;
		/// <summary>
		/// The distance between antennas on a two frequency system
		/// </summary>
		public double AntennaSeparation = 0.25; // in meters
        /// <summary>
        /// The last trace recorded in the prod5 file
        /// </summary>
        public uint LastTraceNumber;
        /// <summary>
        /// The height of the pole at the time of recording
        /// </summary>
        public double PositionPoleHeight = 0.0; // in meters

        /// <summary>
        /// Fields start at their declared defaults: no channels, no swath length, no pole height
        /// and an antenna separation of 0.25 meters. Strings stay null and the validation status
        /// takes the enum's default until a reader fills them in.
        /// </summary>
        public ChannelHeaderData() { }
    }
}
