/*
 * Runs as a Windows service. Main hands an instance to the service control manager, and OnStart
 * opens a named trace source, then creates and starts an InboxMonitoringServiceController that is
 * given this service. OnStop raises StopServiceRequested before it logs and closes the trace
 * source. The IMonitoringService interface lets callers ask for a stop, which goes through
 * ServiceBase.Stop and so reaches OnStop.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
using Galmelia.Diagnostics;

namespace Galmelia.Reporting.InboxMonitoringService {
    public class InboxMonitoringService : ServiceBase, IMonitoringService {
        #region Private Fields

        private System.ComponentModel.Container components = null;
        private TraceSource m_TraceSource;
        private InboxMonitoringServiceController m_ServiceController;

        #endregion

        #region Ctor

        public InboxMonitoringService() {
            InitializeComponent();            
        }

        #endregion

        #region Methods

        static void Main() {
            ServiceBase.Run(new ServiceBase[] { new InboxMonitoringService() });
        }

        #region Initialize

        private void InitializeComponent() {      
            ServiceName = "Reporting Inbox Monitoring Service";
        }

        #endregion

        #region OnDispose

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Start/Stop

        protected override void OnStart(string[] args) {
            // m_TraceSource is assigned only here, so OnStop depends on OnStart having run first.
            m_TraceSource = TraceSourceSingleton.GetInstance("InboxMonitoringService");
            m_TraceSource.TraceEvent(TraceEventType.Information, 0, "Starting iVAT Inbox Monitoring Service");
            m_ServiceController = new InboxMonitoringServiceController(this);
            m_ServiceController.Start();           
        }


        protected override void OnStop() {
            // Subscribers are notified before the trace source is flushed and closed, so their
            // handlers run while it is still open.
            if (StopServiceRequested != null) {
                StopServiceRequested(this, null);
            }
            m_TraceSource.TraceEvent(TraceEventType.Information, 0, "Stop service");
            m_TraceSource.Flush();
            m_TraceSource.Close();
        }


        #endregion


        #endregion

        #region IMonitoringService Members

        void IMonitoringService.Stop() {
            this.Stop();
        }

        public event EventHandler<EventArgs> StopServiceRequested;

        #endregion
    }
}
