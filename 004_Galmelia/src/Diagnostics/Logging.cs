/*
 * Writes one row per user action to the UserActivity table of the database named by the "Logging"
 * connection string, together with the client's address, host name and user agent from the current
 * HTTP request. It returns true only when the insert ran. A user id of zero or less is skipped,
 * and every exception is caught and reported as false. That covers a missing "Logging" entry, no
 * current HttpContext, and database errors. Each call creates and disposes its own
 * DataAccessHelper, so the insert never joins a transaction held by another helper.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.Web;
using System.Web.SessionState;


namespace Galmelia.Diagnostics
{
    public class Logging
    {
        /// <summary>
        /// A userId of zero or less returns false without touching the database.
        /// </summary>
        public static bool LogUserActivity(int userId, LoggingActivity aLoggingActivity,
            LoggingActivitySubType aLoggingActivitySubType, string aPageName, string aMessage)
        {
            bool success = false;

                if (userId > 0)
                {
                    try
                    {
                        using (Galmelia.Data.DataAccessHelper daHelper = new Galmelia.Data.DataAccessHelper(ConfigurationManager.ConnectionStrings["Logging"].ConnectionString))
                        {
                            string hostAddress = HttpContext.Current.Request.UserHostAddress;
                            string hostName = HttpContext.Current.Request.UserHostName;
                            string userAgent = HttpContext.Current.Request.UserAgent;

                            const string QUERY = @"INSERT INTO UserActivity([UserID],
                                                            [Activity],
                                                            [ActivitySubType],
                                                            [ActivityDate],
                                                            [ActivityPage],
                                                            [Message],
                                                            [HostAddress],
                                                            [HostName],
                                                            [UserAgent]) VALUES (@UserID,
                                                                 @Activity,
                                                                 @ActivitySubType,
                                                                 @ActivityDate,
                                                                 @ActivityPage,
                                                                 @Message,
                                                                 @HostAddress,
                                                                 @HostName,
                                                                 @UserAgent)";



                            ArrayList parameterList = new ArrayList();
                            // Parameter names are given without the '@' used in QUERY, and
                            // ExecuteScalar binds them exactly as created, without renaming.
                            parameterList.Add(daHelper.CreateDbDataParameter("UserID", DbType.Int32, userId));
                            parameterList.Add(daHelper.CreateDbDataParameter("Activity", DbType.Int32, (int)aLoggingActivity));
                            parameterList.Add(daHelper.CreateDbDataParameter("ActivitySubType", DbType.Int32, (int)aLoggingActivitySubType));
                            // DateTime.Now records the web server's local time, not UTC.
                            parameterList.Add(daHelper.CreateDbDataParameter("ActivityDate", DbType.DateTime, DateTime.Now));

                            // For this and the optional values that follow, null or empty strings
                            // are bound as DBNull.Value, so the column stores NULL rather than an
                            // empty string.
                            if (!String.IsNullOrEmpty(aPageName))
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("ActivityPage", DbType.String, aPageName));
                            }
                            else
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("ActivityPage", DbType.String, DBNull.Value));
                            }

                            if (!String.IsNullOrEmpty(aMessage))
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("Message", DbType.String, aMessage));
                            }
                            else
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("Message", DbType.String, DBNull.Value));
                            }

                            if (!String.IsNullOrEmpty(hostAddress))
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("HostAddress", DbType.String, hostAddress));
                            }
                            else
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("HostAddress", DbType.String, DBNull.Value));
                            }

                            if (!String.IsNullOrEmpty(hostName))
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("HostName", DbType.String, hostName));
                            }
                            else
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("HostName", DbType.String, DBNull.Value));
                            }

                            if (!String.IsNullOrEmpty(userAgent))
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("UserAgent", DbType.String, userAgent));
                            }
                            else
                            {
                                parameterList.Add(daHelper.CreateDbDataParameter("UserAgent", DbType.String, DBNull.Value));
                            }

                            // ExecuteScalar is used only to run the INSERT; its return value is
                            // ignored. success becomes true only when the call returns without
                            // throwing.
                            daHelper.ExecuteScalar(QUERY, parameterList);

                            success = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure returns false and its details are discarded.
                        success = false;

                    }

                }

            return success;
        }

    }
}
