/*
 * Struct of three public string fields, copied whole on each assignment.
 */
namespace Galmelia.Monitoring.Inbox
{
    public struct DatabaseInboxSettings
    {
        public string InboxName;
        public string ConnectionString;
        public string InboxDBTableName;
    }
}
