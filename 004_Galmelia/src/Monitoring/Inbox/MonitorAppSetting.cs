/*
 * Loads the inbox monitoring configuration from a fixed-name XML file and its XSD schema, both
 * found in one settings directory. The constructor runs three steps in order. It rewrites a file
 * with no Instance element into the Instance layout, validates the result against the schema, then
 * builds one MonitoringInstanceSettings from each /InboxMonitoringService/Instance element. Any
 * failing step throws from the constructor, so no object is returned with unvalidated settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;
using Galmelia.Diagnostics;
using System.Xml.Schema;
using System.Collections.ObjectModel;
using System.Diagnostics;



namespace Galmelia.Monitoring.Inbox
{
    public class MonitorAppSetting
    {
        private string m_SettingsDirectory;
        
        private List<MonitoringInstanceSettings> m_MonitorInstancesSettings;
        //file parameters
        private XmlDocument m_XmlSettingsDocument;
        /// <summary>
        /// Cleared by the validation handler; ValidateXmlSettingsFile sets it back to true at the
        /// start of each run.
        /// </summary>
        private bool m_SettingsFileIsValid;
        //monitoring parameters
        private TraceSource m_TraceSource = TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);

        public MonitorAppSetting(string settingsDirectory)
        {
            if (!Directory.Exists(settingsDirectory))
            {
                throw new ArgumentException("Specified settings directory does not exist: '" + settingsDirectory + "'");
            }

            m_SettingsDirectory = settingsDirectory;
            m_MonitorInstancesSettings = new List<MonitoringInstanceSettings>();
            // Conversion runs first so that validation and loading both read the rewritten file.
            ConvertFileToNewSchema();
            ValidateXmlSettingsFile();

            LoadInstances();
        }

        public ReadOnlyCollection<MonitoringInstanceSettings> InstancesSettings
        {
            get
            {
                return m_MonitorInstancesSettings.AsReadOnly();
            }
        }

        /// <summary>
        /// Reads the file again rather than reusing a validated document, and appends to the
        /// existing list without clearing it, so a second call adds every instance a second time.
        /// </summary>
        public void LoadInstances()
        {
            string settingsFilePath = GetSettingsFilePath();
            XmlDocument settingsXmlDocument = new XmlDocument();
            settingsXmlDocument.Load(settingsFilePath);

            XmlNodeList instanceNodes = settingsXmlDocument.SelectNodes("/InboxMonitoringService/Instance");
            foreach(XmlNode node in instanceNodes)
            {
                // Each Instance is handed over as its own XML text, so MonitoringInstanceSettings
                // sees Instance as its root element.
                m_MonitorInstancesSettings.Add(new MonitoringInstanceSettings(node.OuterXml));
            }
        }

        private void ConvertFileToNewSchema()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(GetSettingsFilePath());
            XmlNodeList instances = doc.SelectNodes("/InboxMonitoringService/Instance");

            // если нет ни одного Instance, то создаем файл по новой схеме
            if (instances.Count <= 0)
            {
                // Wraps everything from the first TargetApp start tag up to the closing root tag
                // in one Instance element; for example
                // <InboxMonitoringService><TargetApp/><InboxesListing/></InboxMonitoringService>
                // becomes
                // <InboxMonitoringService><Instance><TargetApp/><InboxesListing/></Instance></InboxMonitoringService>.
                string text = File.ReadAllText(GetSettingsFilePath());
                int index1 = text.IndexOf("<TargetApp>");
                text = text.Substring(0, index1) + "<Instance>" + text.Substring(index1);
                int index2 = text.IndexOf("</InboxMonitoringService>");
                text = text.Substring(0, index2) + "</Instance>" + text.Substring(index2);
                // The file on disk is overwritten in place, so later runs find an Instance element
                // and leave the file alone.
                File.WriteAllText(GetSettingsFilePath(), text);
            }
        }

        private void ValidateXmlSettingsFile()
        {
            m_SettingsFileIsValid = true;
            //chek file exist
            string settingsFilePath = GetSettingsFilePath();
            if (!File.Exists(settingsFilePath))
            {
                m_SettingsFileIsValid = false;
                throw new FileNotFoundException("Could not find xml settings file: " + settingsFilePath);
            }

            string settingsFileSchemaPath = GetSettingsFileSchemaPath();

            if (!File.Exists(settingsFileSchemaPath))
            {
                m_SettingsFileIsValid = false;
                throw new FileNotFoundException("Could not find xml schema for settings file: " + settingsFileSchemaPath);
            }

            XmlDocument settings = LoadSettingsFile(settingsFilePath);
            settings.Schemas.Add(null, settingsFileSchemaPath);
            // With a handler attached, Validate reports errors and warnings to it instead of
            // throwing at the first error; the handler only clears the flag, so the single
            // exception below covers all of them.
            settings.Validate(new ValidationEventHandler(XmlDocumentValidationEventHandler));
            
            if(!m_SettingsFileIsValid)
                throw new XmlSchemaValidationException("Settings file did not validate against schema");
        }

        private void XmlDocumentValidationEventHandler(object sender, ValidationEventArgs args)
        {
            m_SettingsFileIsValid = false;
        }

        private string GetSettingsFilePath()
        {
            return Path.Combine(m_SettingsDirectory, "iVATInboxesListing.xml");
        }

        private string GetSettingsFileSchemaPath()
        {
            return Path.Combine(m_SettingsDirectory, "iVATInboxMonitoring.xsd");
        }
        private XmlDocument LoadSettingsFile(string fileName)
        {
            XmlDocument result = new XmlDocument();
            result.Load(fileName);
            return result;
        }

    }
}
