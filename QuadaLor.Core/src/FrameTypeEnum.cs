/*
 * Kinds of received frame, where zero marks a frame that is not valid.
 */
namespace QuadaLor.Core
{
    public enum FrameTypeEnum
    {
        NotValid = 0,
        AnswerCommand = 1,
        MeasureData = 2,
        InternalGpsInfo=0x10,
        ExternalGpsInfo = 0x11, 
        TestMode = 0x12
    }
}
