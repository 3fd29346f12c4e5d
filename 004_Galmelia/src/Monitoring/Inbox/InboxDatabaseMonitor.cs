/*
 * Reports whether a database table holds any rows by running a count query through
 * DataAccessHelper against the configured table name. A name that does not match the allowed
 * pattern returns false without querying. SQL errors are traced, with the connection string's
 * password entries masked, and reported as false.
 */
namespace Galmelia.Monitoring.Inbox
{
  using System;
  using System.Data.Common;
  using System.Data.SqlClient;
  using System.Reflection;
  using System.Text.RegularExpressions;
  using Galmelia.Data;
  using Galmelia.Diagnostics;
  using Galmelia.Monitoring.Inbox.Interfaces;

  public class InboxDatabaseMonitor : ISynchronousInboxMonitor
  {

    #region Fields
    private string m_DbConnectionString;
    private string m_TableName;
    private string m_monitorName = string.Empty;
    private System.Diagnostics.TraceSource m_TraceSource = TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);
    #endregion




    #region Constructors

    public InboxDatabaseMonitor(string Name, string databaseConnectionString, string tableName)
    {
      m_DbConnectionString = databaseConnectionString;
      m_monitorName = Name;
      m_TableName = tableName;
    }
    #endregion


    #region ISynchronousInboxMonitor Members

    public string Name
    {
      get
      {
        return m_monitorName;
      }
      set
      {
        m_monitorName = value;
      }
    }

	public bool InboxContainsDocuments()
    {
      return CheckForInboxMessages();
    }

	/// <summary>
	/// Masks password keys for logging.
	/// </summary>
	private string ClearConnectionString()
    {
      // The builder matches keys case-insensitively, so each of the three password spellings is
      // replaced wherever it appears. The string is then rebuilt from the builder.
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = m_DbConnectionString;
      if (builder.ContainsKey("Password"))
        builder["Password"] = "*****";
      if (builder.ContainsKey("Database Password"))
        builder["Database Password"] = "*****";
      if (builder.ContainsKey("Pwd"))
        builder["Pwd"] = "*****";

      return builder.ConnectionString;
    }

	private bool CheckForInboxMessages()
    {
      // The table name is concatenated into SQL, and this pattern limits it to letters, digits,
      // underscore, dot, brackets, double quote, $ and #. For example, dbo.[Inbox] passes. A null
      // or empty name returns false.
      if (m_TableName == null || !Regex.IsMatch(m_TableName, @"^[A-Za-z0-9_\.\[\]""\$#]+$"))
        return false;

      try
      {
        using (DataAccessHelper dataAccess = new DataAccessHelper(m_DbConnectionString))
        {
          string sqlStatement = "SELECT count(ID) FROM " + m_TableName;
          int recordCount = 0;
          object scalar = dataAccess.ExecuteScalar(sqlStatement, null);

          // The scalar's type depends on the provider. Only int and decimal are converted; any
          // other value, including null, leaves the count at 0 and gives false.
          if (scalar is int)
            recordCount = (int)scalar;
          else if (scalar is decimal)
            recordCount = Convert.ToInt32((decimal)scalar);

          if (recordCount > 0)
            return true;
          else
            return false;
        }
      }
      catch (System.Data.SqlClient.SqlException exception)
      {
        // Only SqlException is caught here. Any other exception from the helper propagates to the
        // caller.
        m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Inbox " + m_monitorName + " could not be read from " + ClearConnectionString() + ": " + exception.Message);
        return false;
      }

    }
    #endregion
  }
}
