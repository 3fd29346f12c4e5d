/*
 * Wraps a shared TraceSource so that every message is prefixed with the monitor's name in square
 * brackets before it is traced.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web;
using System.Xml.Serialization;

namespace Galmelia.Monitoring.Inbox
{
    public class InboxMonitorLogger
    {

        #region " Private Mmebers"
        private TraceSource m_TraceSource = null;
        private string m_MonitorName = null;
        #endregion

        #region " Constructors"

        /// <summary>
        /// Neither argument is checked; a null source makes every later trace call throw.
        /// </summary>
        public InboxMonitorLogger(TraceSource traceSource, string monitorName)
        {
            m_TraceSource = traceSource;
            m_MonitorName = monitorName;
        }
        #endregion



        #region " Public Methods"

        public void TraceInformation(string message)
        {
            // For monitor name "Sales" and message "started", the traced text is "[Sales]
            // started".
            m_TraceSource.TraceInformation(String.Format("[{0}] {1}", m_MonitorName, message));
        }

        public void TraceEvent(TraceEventType eventType, int id, string message)
        {
            // Event type and id pass through unchanged; only the message gets the prefix.
            m_TraceSource.TraceEvent(eventType, id, String.Format("[{0}] {1}", m_MonitorName, message));
        }

        #endregion

    }
}
