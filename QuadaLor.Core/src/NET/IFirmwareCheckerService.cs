/*
 * Declares a firmware support check and a minimum supported version lookup for a receiver.
 */
namespace QuadaLor.Core.NET
{
    public interface IFirmwareCheckerService
    {
        bool IsFirmwareVersionSupported(IReceiverInfo receiver);

        uint GetMinimumSupportedFirmwareVersion(IReceiverInfo receiver);
    }
}
