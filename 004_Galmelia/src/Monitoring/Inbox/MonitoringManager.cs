/*
 * Finds the directory that holds the executing assembly, reads the monitoring settings from there
 * through MonitorAppSetting, and creates one MonitoringInstance per configured instance; the
 * instances are created here but not started.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Galmelia.Monitoring.Inbox.Interfaces;
using System.IO;
using System.Text.RegularExpressions;

namespace Galmelia.Monitoring.Inbox
{
    //aggregates all monitoringInstance objects
    /// <summary>
    /// Отвечает за чениее передачу настроек в классы монитрингов
    /// а также инициализацию монитрингов InboxMonitoring
    /// </summary>
    public class MonitoringManager
    {
         
        private List<IMonitoringInstance> m_MonitoringInstances;
        private MonitorAppSetting m_MonitorAppSetting;

        public MonitoringManager()
        {
            m_MonitoringInstances = new List<IMonitoringInstance>();
        }

        public void Initialize()
        {
           
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            codeBase = new Uri(codeBase).LocalPath;
            codeBase = Regex.Replace(codeBase, "/", "\\");
                        
            string instancesSettingsPath = Path.GetDirectoryName(codeBase);

            m_MonitorAppSetting = new MonitorAppSetting(instancesSettingsPath);

            foreach(MonitoringInstanceSettings instanceSettings in m_MonitorAppSetting.InstancesSettings)
            {
                 MonitoringInstance instance = new MonitoringInstance(instanceSettings);
                 // Initialize appends, so calling it twice lists each instance twice.
                 m_MonitoringInstances.Add(instance);
            }
        }

        public ReadOnlyCollection<IMonitoringInstance> MonitoringInstances
        {
            get
            {
                return m_MonitoringInstances.AsReadOnly();
            }
        }
    }
}
