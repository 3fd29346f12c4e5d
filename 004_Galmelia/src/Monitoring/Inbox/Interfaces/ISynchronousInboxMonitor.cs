/*
 * Named monitor that is queried through InboxContainsDocuments rather than raising events.
 */
namespace Galmelia.Monitoring.Inbox.Interfaces
{
    public interface ISynchronousInboxMonitor
    {
        string Name { get; set; }

        bool InboxContainsDocuments();
    }
}
