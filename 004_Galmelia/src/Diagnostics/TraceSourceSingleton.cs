using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Galmelia.Diagnostics
{
    /// <summary>
    /// This class enforces the Singleton pattern by guaranteeing that there
    /// can be only one existing object with a given name in the application domain
    /// </summary>
    public class TraceSourceSingleton
    {
        /// <summary>
        /// A container for the TraceSource objects that have been instantiated so far.
        /// </summary>
        private static Dictionary<string, TraceSource> m_traceSourcesCache =
            new Dictionary<string, TraceSource>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This lock is for performing actions within the instance holder class
        /// </summary>
        private static object thisLock = new object();

        /// <summary>
        /// This method acts as an accessor to the single instance of the TraceSource class.
        /// It first checks if there is such an instance already instantiated and in
        /// such a case returns it. Otherwise it instantiates a new object with the given name and returns a
        /// reference to it
        /// </summary>
        /// <param name="traceSourceName"></param>
        /// <returns></returns>
        static public TraceSource GetInstance(string traceSourceName)
        {
            // One lock guards both the lookup and the insert, so two threads asking for the same
            // new name cannot both create and add a source, which would make Add throw.
            lock (thisLock)
            {
                // The cache ignores case, so "Engine" and "engine" return the same TraceSource; a
                // null name throws from the dictionary.
                if (m_traceSourcesCache.ContainsKey(traceSourceName))
                {
                    return m_traceSourcesCache[traceSourceName];
                }
                else
                {
                    TraceSource ts = new TraceSource(traceSourceName);

                    m_traceSourcesCache.Add(traceSourceName, ts);

                    return ts;
                }
            }
        }
    }
}
