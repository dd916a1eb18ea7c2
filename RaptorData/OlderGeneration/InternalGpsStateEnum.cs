/*
 * GPS state, where OkButLostSignal is kept separate from Faulted.
 */
namespace RaptorData
{
    public enum InternalGpsStateEnum
    {
        None = 0,
        OkButLostSignal = 1,
        Ok = 2,
        Faulted = 3
    }
}
