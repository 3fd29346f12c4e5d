namespace Galmelia.Data.Enums
{
    /// <summary>
    /// The kind of database a DataAccessHelper connects to.
    /// </summary>
    public enum DatabaseType
    {
        dt_Access,
        dt_SqlServer,
        dt_Oracle
    }
}
