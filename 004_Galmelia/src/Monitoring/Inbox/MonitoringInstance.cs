/*
 * Runs one monitored instance: it builds inbox monitors from a MonitoringInstanceSettings and
 * starts the target application whenever an inbox holds documents and the application is not
 * running. Folder monitors sit in both lists, raising an event when a file is created and also
 * answering polls; database monitors are only polled. The folder event and the timer poll both
 * reach the same check under m_TargetApplicationFaçadeLock, which starts the target application
 * only when it is not already running. An error from the target application façade stops the
 * instance, and two public events report stopped monitoring and monitors dropped after a failed
 * poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Collections.ObjectModel;
using Galmelia.Monitoring.Inbox.Interfaces;
using Galmelia.Monitoring.Inbox.BaseClasses;

namespace Galmelia.Monitoring.Inbox
{
    /// <summary>
    /// Carries the name of a synchronous monitor removed after it threw while checking its inbox,
    /// together with a fixed explanation text.
    /// </summary>
    public class InboxMonitorFailedEventArgs : EventArgs
    {
        private string m_MonitorName;

        public string MonitorName
        {
            get
            {
                return m_MonitorName;
            }
            set
            {
                m_MonitorName = value;
            }
        }
        
        private string m_ErrorMessage;

        public string ErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                m_ErrorMessage = value;
            }
        }
    }

    public class MonitoringStoppedEventArgs : EventArgs
    {
        /// <summary>
        /// True when StopMonitoring was reached through the façade's OnError event, false when it
        /// was called directly.
        /// </summary>
        private bool m_TargetProcessFailed;

        public bool TargetProcessFailed
        {
            get
            {
                return m_TargetProcessFailed;
            }
            set
            {
                m_TargetProcessFailed = value;
            }
        }
    }

    
    public class MonitoringInstance:MarshalByRefObject, IMonitoringInstance
    {
        private MonitoringInstanceSettings m_MonitoringInstanceSettings;

        private TargetApplicationFaçade m_TargetApplicationFaçade;
        
        /// <summary>
        /// Holds IAsynchronousInboxMonitor items; only StartMonitoring and StopMonitoring walk it,
        /// and nothing is ever removed from it.
        /// </summary>
        private ArrayList m_AsynchronousMonitorsList;
        /// <summary>
        /// Holds ISynchronousInboxMonitor items; the poll removes a monitor from it after that
        /// monitor throws, and a folder monitor removed here still stays in the asynchronous list.
        /// </summary>
        private ArrayList m_SynchronousMonitorsList;
        private Timer m_PollSynchronousInboxesTimer;
        /// <summary>
        /// Serialises StopMonitoring between its callers, such as a direct call and the façade
        /// error event.
        /// </summary>
        private readonly object m_StopMonitorsLock = new object();
        /// <summary>
        /// Shared by the file event handler and the poll, so the running check and the start happen
        /// as one step and two callers cannot both start the application.
        /// </summary>
        private readonly object m_TargetApplicationFaçadeLock = new object();
        /// <summary>
        /// Taken with TryEnter by the timer callback, so at most one poll runs at a time.
        /// </summary>
        private readonly object m_SynchronousPollingLock = new object();

        /// <summary>
        /// Starts true so that StopMonitoring called before StartMonitoring does nothing, including
        /// disposing a timer that does not exist yet.
        /// </summary>
        private bool m_MonitoringHasBeenStopped = true;
        private bool m_TargetProcessExitedWithError = false;
        
        private TraceSource m_TraceSource = Galmelia.Diagnostics.TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);
        
        
        public MonitoringInstance(MonitoringInstanceSettings monitoringInstanceSettings)
        {
            m_MonitoringInstanceSettings = monitoringInstanceSettings;

            m_TargetApplicationFaçade = new TargetApplicationFaçade(m_MonitoringInstanceSettings.TargetApplicationName, 
                m_MonitoringInstanceSettings.TargetApplicationArguments);
            m_TargetApplicationFaçade.IncompatibleApplications = m_MonitoringInstanceSettings.IncompatibleApplications;
            m_TargetApplicationFaçade.OnError += new EventHandler(OnTargetApplicationFaçadeError);
 
            m_AsynchronousMonitorsList = new ArrayList();
            m_SynchronousMonitorsList = new ArrayList();

            // Monitors are created and wired to OnReceiveNewDocuments here, before
            // StartMonitoring, because InboxFolderMonitor.StartMonitoring only enables its watcher
            // when OnDocumentReceive already has a handler.
            CreateMonitors();
        }

        private void OnTargetApplicationFaçadeError(object sender, EventArgs args)
        {
            // Set before stopping so the MonitoringStopped arguments report the failure; if
            // monitoring is already stopped, the flag changes but no event follows.
            m_TargetProcessExitedWithError = true;
            StopMonitoring();
        }

        /// <summary>
        /// Метод, выполняющийся при обнаружении поступлении новых документов
        /// Если целевое приложение не выполняется, то оно будет запущено
        /// </summary>
        private void OnReceiveNewDocuments(object sender, EventArgs eventArgs)
        {
            lock (m_TargetApplicationFaçadeLock)
            {
                // Called on the watcher's thread once per created file that passes the folder's
                // filters, so this running check repeats for each file in a burst.
                if (!m_TargetApplicationFaçade.IsTargetApplicationRunning)
                {
                    m_TargetApplicationFaçade.StartTargetApplication();
                }
            }
        }

        /// <summary>
        /// Метод таймера, который переодически опрашивает Inbox'ы, имеющие синхронный доступ, и генерирует событие, 
        /// в случае обнаружения в нем документов
        /// </summary>
        private void PollSynchronousInboxes(object state)
        {
            // If the previous poll is still running when the timer fires again, this tick returns
            // at once instead of waiting.
            if (Monitor.TryEnter(m_SynchronousPollingLock))
            {
                try
                {
                    // Failing monitors are collected first and removed after the loop, because
                    // removing from the ArrayList inside its own foreach would make the enumerator
                    // throw.
                    List<ISynchronousInboxMonitor> monitorsToRemove = new List<ISynchronousInboxMonitor>();
                    bool inboxWithDataFound = false;

                    foreach (ISynchronousInboxMonitor synchMonitor in m_SynchronousMonitorsList)
                    {
                        // InboxFolderMonitor already turns an IOException into false, so only
                        // other exceptions, such as refused access to the directory, reach the
                        // catch below.
                        try
                        {
                            // Stops at the first inbox with documents, so monitors later in the
                            // list are neither checked nor, if failing, removed on that tick.
                            if (synchMonitor.InboxContainsDocuments())
                            {
                                inboxWithDataFound = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // если монитор выбросил исключение, запоминаем монитор, чтобы его можно было остановить
                            monitorsToRemove.Add(synchMonitor);
                        }
                    }

                    // удаляем монитор, который выбросил исключение в процессе работы
                    foreach (ISynchronousInboxMonitor monitor in monitorsToRemove)
                    {
                        // The empty catch keeps an exception from an InboxMonitorFailed subscriber
                        // from skipping the removal of the remaining failed monitors.
                        try
                        {
                            m_SynchronousMonitorsList.Remove(monitor);
                            InboxMonitorFailedEventArgs eventArgs = new InboxMonitorFailedEventArgs();
                            eventArgs.MonitorName = monitor.Name;
                            eventArgs.ErrorMessage =
                                "Monitor has been stopped because an error was detected when checking the inbox for new documents";

                            if (InboxMonitorFailed != null)
                                InboxMonitorFailed(this, eventArgs);
                        }
                        catch (Exception)
                        { 
                                
                        }
                    }

                    if (inboxWithDataFound && !m_MonitoringHasBeenStopped)
                    {
                        lock (m_TargetApplicationFaçadeLock)
                        {
                            if (!m_TargetApplicationFaçade.IsTargetApplicationRunning)
                            {
                                m_TargetApplicationFaçade.StartTargetApplication();
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(m_SynchronousPollingLock);
                }
            }

        }
    
        /// <summary>
        /// Settings that fail to build a monitor, such as a missing folder, are skipped with an
        /// error in the trace; the constructor runs before anyone can handle InboxMonitorFailed.
        /// </summary>
        private void CreateMonitors()
        {
            ReadOnlyCollection<DatabaseInboxSettings> databaseInboxSettings = m_MonitoringInstanceSettings.DatabaseInboxes;
            ReadOnlyCollection<FolderInboxSettings> folderInboxSettings = m_MonitoringInstanceSettings.InboxFolders;

            //inbox'а папок
            foreach (FolderInboxSettings instnaceSetting in folderInboxSettings)
            {
                try
                {
                    // The same object goes into both lists: the event path uses it through
                    // StartMonitoring, and the poll calls its InboxContainsDocuments.
                    InboxFolderMonitor newMonitoringInbox = new InboxFolderMonitor(instnaceSetting.InboxName, instnaceSetting.Path, instnaceSetting.Filters);
                    newMonitoringInbox.OnDocumentReceive += new EventHandler(OnReceiveNewDocuments);
                    m_AsynchronousMonitorsList.Add(newMonitoringInbox);
                    m_SynchronousMonitorsList.Add(newMonitoringInbox);
                }
                catch(Exception exception)
                {
                    m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Inbox folder " + instnaceSetting.InboxName + " is not monitored: " + exception.Message);
                }
            }

            foreach (DatabaseInboxSettings inboxSetting in databaseInboxSettings)
            {
                try
                {
                    // Database monitors join only the synchronous list, so new rows are noticed
                    // only by the timer poll.
                    InboxDatabaseMonitor newMonitoringInbox = new InboxDatabaseMonitor(inboxSetting.InboxName, inboxSetting.ConnectionString, inboxSetting.InboxDBTableName);
                    m_SynchronousMonitorsList.Add(newMonitoringInbox);
                }
                catch (Exception exception)
                {
                    m_TraceSource.TraceEvent(TraceEventType.Error, 0, "Database inbox " + inboxSetting.InboxName + " is not monitored: " + exception.Message);
                }
            }

        }

        #region IMonitoringInstance members
        public void StartMonitoring()
        {
            // Cleared before the timer exists so the first poll can act on what it finds.
            m_MonitoringHasBeenStopped = false;

            foreach (IAsynchronousInboxMonitor aMonitor in m_AsynchronousMonitorsList)
            {
                aMonitor.StartMonitoring();
            }

            // First poll one second after start, then every five seconds on a thread-pool thread.
            m_PollSynchronousInboxesTimer = new Timer(PollSynchronousInboxes, null, 1000, 5000);
        }

        public void StopMonitoring()
        {
            // The flag is read inside the lock, so of two concurrent callers only the first stops
            // the monitors and raises MonitoringStopped.
            lock (m_StopMonitorsLock)
            {
                if (!m_MonitoringHasBeenStopped)
                {
                    foreach (IAsynchronousInboxMonitor aMonitor in m_AsynchronousMonitorsList)
                    {
                        if (aMonitor != null)
                        {
                            // A monitor that throws while stopping is passed over and the loop
                            // goes on to stop the rest.
                            try
                            {
                                aMonitor.StopMonitoring();
                            }
                            catch (Exception)
                            {
                                string name = String.Empty;
                                try
                                {
                                    name = aMonitor.Name;
                                }
                                catch
                                { }
                                //If monitor fails to stop, just ignore the error..
                            }
                        }
                    }
                    // Disposing the timer does not wait for a poll already running; that poll sees
                    // the flag below and no longer starts the target application.
                    m_PollSynchronousInboxesTimer.Dispose();
                    m_MonitoringHasBeenStopped = true;
                    
                    // Raised inside m_StopMonitorsLock; a handler that calls StopMonitoring on the
                    // same thread re-enters the lock, finds the flag set and returns.
                    if (MonitoringStopped != null)
                    {
                        MonitoringStoppedEventArgs eventArgs = new MonitoringStoppedEventArgs();
                        eventArgs.TargetProcessFailed = m_TargetProcessExitedWithError;
                        MonitoringStopped(this, eventArgs);
                    }
                }
            }
        }



        #endregion  

        /// <summary>
        /// Raised from the timer thread, once for each monitor removed from the synchronous list.
        /// </summary>
        public event EventHandler<InboxMonitorFailedEventArgs> InboxMonitorFailed;
        /// <summary>
        /// Raised once per start and stop cycle, from whichever thread reached StopMonitoring
        /// first, a caller or the façade's error event.
        /// </summary>
        public event EventHandler<MonitoringStoppedEventArgs> MonitoringStopped;

    }

}
