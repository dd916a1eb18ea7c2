/*
 * Prism event carrying an issue notice. The constructor sets level, category and text together,
 * and all three stay public and writable afterwards.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class NotifyIssueEvent : PubSubEvent<NotifyIssueInfo>
    { }

    public class NotifyIssueInfo
    {
        public NotifyIssueInfo(MessageLevelEnum messageLevel, IssueCategory issueCategory, string message)
        {
            MessageLevel = messageLevel;
            IssueCategory = issueCategory;
            Message = message;
        }

        public MessageLevelEnum MessageLevel;
        public IssueCategory IssueCategory;
        public string Message;
    }
}
