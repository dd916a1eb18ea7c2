/*
 * Declares per-array state: the status and message from the last verify, plus internal GPS channel
 * and master receiver indices.
 */
namespace QuadaLor.Core.NET
{
    public interface IArrayInfo
    {
        ArrayStatusEnum ArrayStatusFromLastVerify { get; set; }

        string ArrayStatusMessageLastVerify { get; set; }

        int InternalGpsChannelIndex { get; set; }

        int MasterReceiverIndex { get; set; }
    }
}
