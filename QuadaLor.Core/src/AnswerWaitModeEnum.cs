/*
 * Five modes that combine waiting or not waiting with keeping or ignoring an answer.
 */
namespace QuadaLor.Core
{
    public enum AnswerWaitModeEnum
    {
        Wait,
        DoNotWait,
        DoNotWaitAndIgnoreAnswer,
        WaitAndIgnoreAnswer,
        SentToNonConnectedUnit
    }
}
