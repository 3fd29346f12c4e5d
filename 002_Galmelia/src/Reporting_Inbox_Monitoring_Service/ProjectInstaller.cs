/*
 * Registers the service with Windows at install time. The constructor builds a process installer
 * and a service installer and sets the service's names. Install then sets the LocalSystem account
 * and automatic start before base.Install runs both nested installers.
 */
using System.ServiceProcess;

namespace Reporting_Inbox_Monitoring_Service {
    using System.ComponentModel;
    using System.Configuration.Install;

    [RunInstallerAttribute(true)]
    public class ProjectInstaller : Installer {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller InboxMonitorInstaller;
        public ProjectInstaller() {
            InitializeComponent();
            // This runs after InitializeComponent, so it overrides the ServiceName assigned there.
            InboxMonitorInstaller.ServiceName = "iVAT Inbox Monitoring Service";
            InboxMonitorInstaller.DisplayName = "iVAT Inbox Monitoring Service";
            InboxMonitorInstaller.Description = "iVAT Inbox Monitoring Service";
        }
        public override void Install(System.Collections.IDictionary stateSaver) {
            serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller1.Username = null;
            serviceProcessInstaller1.Password = null;

            InboxMonitorInstaller.StartType = ServiceStartMode.Automatic;
                       
            // This must come last, because base.Install runs the nested installers with the
            // account and start mode set above.
            base.Install(stateSaver);
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.InboxMonitorInstaller = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.InboxMonitorInstaller.ServiceName = "iVAT Inbox Monitoring Service";
            this.InboxMonitorInstaller.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.InboxMonitorInstaller});
        }
    }
}
