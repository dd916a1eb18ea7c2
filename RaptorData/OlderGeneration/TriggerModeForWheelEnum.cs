namespace RaptorData
{
    public enum TriggerModeForWheelEnum
    {
        /// <summary>
        /// Normal counts pulses in both directions; OneDirectional also uses the phase to reject
        /// counts against the travel direction.
        /// </summary>
        Normal, // Two directional, same as before
        OneDirectional // In this we count only when:
        // Used when moving in forward direction:
        //      1. pulses increase and phase is above
        //      2. pulses decrease and phase is below
        // Used when moving in backward direction:
        //      1. pulses decrease and phase is above
        //      2. pulses increase and phase is below
    }
}
