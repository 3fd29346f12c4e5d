/*
 * Parses one Instance XML fragment into the settings a monitoring instance needs: the target
 * application's full path and arguments, the names of incompatible applications, and the folder
 * and database inboxes. The constructor loads the fragment and fills these in order: target
 * application first, folder inboxes second, database inboxes last. For inbox paths, connection
 * strings and the target application's folder, a Registry element is tried first. The literal Path
 * or ConnectionString element is read only when the registry yields an empty string, and an inbox
 * entry that still has nothing is skipped. An inbox entry with no Name element makes the
 * constructor throw, so no settings object is created.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Galmelia.Diagnostics;
using Microsoft.Win32;
using System.Collections.ObjectModel;

namespace Galmelia.Monitoring.Inbox
{
    /// <summary>
    /// One folder inbox: its name, the resolved folder path and the extension filters later passed
    /// to InboxFolderMonitor.
    /// </summary>
    public class FolderInboxSettings
    {
        private string m_InboxName;

        public string InboxName
        {
            get { return m_InboxName; }
            set { m_InboxName = value; }
        }
        private string m_Path;

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }
        /// <summary>
        /// Readonly only stops the reference from being replaced; AddFilter still appends, and
        /// Filters exposes a live read-only view.
        /// </summary>
        private readonly List<string> m_Filters;

        public ReadOnlyCollection<string> Filters
        {
            get { return m_Filters.AsReadOnly(); }
        }

        /// <summary>
        /// Filters are compared with a file's extension minus its leading dot, ignoring case, so
        /// 'XML' matches a.xml but '.xml' matches nothing; with no filters every file counts.
        /// </summary>
        public void AddFilter(string filter)
        {
            m_Filters.Add(filter);
        }

        public FolderInboxSettings()
        {
            m_Filters = new List<string>();
        }
    }

    public class MonitoringInstanceSettings
    {
    
        //xml parameters
        private XmlDocument m_SettingsXml;
        /// <summary>
        /// Full path of the target application; stays null when the TargetApp element or its Name
        /// is missing or empty.
        /// </summary>
        private string m_TargetApplicationName;
        private List<FolderInboxSettings> m_InboxFolders;
        private List<DatabaseInboxSettings> m_DatabaseInboxes;
        /// <summary>
        /// Assigned only past the empty-name check in ExtractTargetApplicationFullName, together
        /// with the target application name.
        /// </summary>
        private List<string> m_IncompatibleApplications;
        /// <summary>
        /// Raw text of TargetApp/Arguments, null when that element is absent.
        /// </summary>
        private string m_TargetApplicationArguments;

       
        private TraceSource m_TraceSource = TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);
    

        public MonitoringInstanceSettings(string instanceXml)
        {
            m_SettingsXml = new XmlDocument();
            // LoadXml needs the text to be a single well-formed element; MonitorAppSetting passes
            // each Instance element's OuterXml.
            m_SettingsXml.LoadXml(instanceXml);
            ExtractTargetApplicationSettings();
            ExtractInboxFolders();
            ExtractDatabaseInboxes();
        }

        public string TargetApplicationName
        {
            get
            {
                return m_TargetApplicationName;
            }
        }

        public ReadOnlyCollection<FolderInboxSettings> InboxFolders
        {
            get
            {
                return m_InboxFolders.AsReadOnly();
            }
        }
   
        public ReadOnlyCollection<DatabaseInboxSettings> DatabaseInboxes
        {
            get
            {
                return m_DatabaseInboxes.AsReadOnly();
            }
        }

        public ReadOnlyCollection<string> IncompatibleApplications
        {
            get
            {
                return m_IncompatibleApplications.AsReadOnly();
            }
        }

        public string TargetApplicationArguments
        {
            get
            {
                return m_TargetApplicationArguments;
            }
        }

        private void ExtractTargetApplicationSettings()
        {
            XmlNode targetAppNode = m_SettingsXml.SelectSingleNode("/Instance/TargetApp");
            if (targetAppNode != null)
            {
                ExtractTargetApplicationFullName(targetAppNode);
            }

            // Arguments are read even when the application name is missing, since this lookup does
            // not depend on the block above.
            XmlNode argsNode = m_SettingsXml.SelectSingleNode("/Instance/TargetApp/Arguments");
            if(argsNode != null)
            {
                m_TargetApplicationArguments = argsNode.InnerText;
            }
        }

        private void ExtractTargetApplicationFullName(XmlNode targetAppNode)
        {
            string name = null;

            if (targetAppNode.SelectSingleNode("Name") != null)
            {
                name = targetAppNode.SelectSingleNode("Name").InnerText;
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            string path = string.Empty;

            // The registry value wins; the Path element is read only when the registry lookup
            // returns an empty string, for example when the key or value does not exist.
            if (targetAppNode.SelectSingleNode("./Registry") != null)
            {
                string registryPath, registryKey;
                SplitXmlRegistryKey(targetAppNode.SelectSingleNode("./Registry").InnerText, out registryPath, out registryKey);
                path = GetStringSetting(registryPath, registryKey);
            }

            if (path == string.Empty && targetAppNode.SelectSingleNode("./Path") != null)
            {
                path = targetAppNode.SelectSingleNode("./Path").InnerText;
            }

            // For example a resolved path of D:\Tools and a Name of run.exe give D:\Tools\run.exe;
            // with neither a registry value nor a Path, the empty path leaves just run.exe.
            path = Path.Combine(path, name);

            m_TargetApplicationName = path;
            ExtractInCompatibleApplications(targetAppNode);
        }

        /// <summary>
        /// Splits at the last backslash: HKEY_LOCAL_MACHINE\Software\Sample\InstallDir gives the
        /// key path HKEY_LOCAL_MACHINE\Software\Sample and the value name InstallDir; text with no
        /// backslash leaves both outputs empty.
        /// </summary>
        private void SplitXmlRegistryKey(string key, out string registryKeyPath, out string registryKeyName)
        {
            registryKeyPath = string.Empty;
            registryKeyName = string.Empty;
            int keyPos = key.LastIndexOf("\\");

            if (keyPos >= 0)
            {
                registryKeyName = key.Substring(keyPos + 1, key.Length - keyPos - 1);
                registryKeyPath = key.Substring(0, keyPos);
            }
        }

        private void ExtractInCompatibleApplications(XmlNode targetAppNode)
        {
            m_IncompatibleApplications = new List<string>();
            // Only ApplicationName elements directly inside InCompatibleApplications are taken; a
            // missing block leaves an empty list.
            XmlNode incompAppsNode = targetAppNode.SelectSingleNode("./InCompatibleApplications");
            if (incompAppsNode != null)
            {
                XmlNodeList appNodes = incompAppsNode.SelectNodes("./ApplicationName");
                foreach (XmlNode appNode in appNodes)
                {
                    m_IncompatibleApplications.Add(appNode.InnerText);
                }
            }
        }

        private void ExtractInboxFolders()
        {
            // Built in a local list and assigned in finally, so the field is set even when an
            // exception leaves the method.
            List<FolderInboxSettings>  folderInboxSettings = new List<FolderInboxSettings>();
            try
            {
                // GetSettingNodes matches only the elements directly under InboxesListing.
                XmlNodeList folders = GetSettingNodes("InboxFolder");
                if (folders != null)
                {
                    foreach (XmlNode folder in folders)
                    {
                        try
                        {
                            FolderInboxSettings aSetting = new FolderInboxSettings();
                            // A missing Name element makes SelectSingleNode return null and this
                            // line throw, which the catch below turns into an emptied list and a
                            // rethrow.
                            aSetting.InboxName = folder.SelectSingleNode("./Name").InnerText;

                            string path = string.Empty;
                            XmlNode registryNode = folder.SelectSingleNode("./Registry");
                            
                            if (registryNode != null)
                            {
                                string registryKey = registryNode.InnerText;
                                int keyPos = registryKey.LastIndexOf("\\");
                                // With no backslash keyPos is -1, so the whole text becomes the
                                // value name, read from the hive's root key.
                                string registryKeyName = registryKey.Substring(keyPos + 1, registryKey.Length - keyPos - 1);
                                registryKey = registryKey.Substring(0, Math.Max(keyPos, 0));
                                path = GetStringSetting(registryKey, registryKeyName);
                            }
                            
                            if (path == string.Empty)
                            {
                                XmlNode pathNode = folder.SelectSingleNode("./Path");
                                if (pathNode != null)
                                    path = pathNode.InnerText;
                            }
                            
                            // An entry whose path resolves to nothing is dropped without an error;
                            // folder names are not checked for duplicates here.
                            if (path == string.Empty)
                                continue;

                            XmlNode filters = folder.SelectSingleNode("./Filters");
                            if (filters != null)
                            {
                                List<string> filtersList = new List<string>();
                                foreach(XmlNode filter in filters.SelectNodes("./Filter"))
                                {
                                    filtersList.Add(filter.InnerText);
                                    aSetting.AddFilter(filter.InnerText);
                                }
                            }

                            // Whether the folder exists is not checked here; InboxFolderMonitor's
                            // constructor checks it, and MonitoringInstance traces the failure.
                            aSetting.Path = path;
                            folderInboxSettings.Add(aSetting);
                        }
                        catch (Exception)
                        {
                            // Clearing before rethrowing drops the entries already read, so the
                            // list is either complete or empty.
                            folderInboxSettings.Clear();
                            throw;
                        }
                    }
                }
            }
            finally
            {
                m_InboxFolders = folderInboxSettings;
            }
        }
        
        private void ExtractDatabaseInboxes()
        {
            // Same pattern as the folder list: a local list, assigned in finally and cleared when
            // an entry throws.
            List<DatabaseInboxSettings> inboxDBSettings = new List<DatabaseInboxSettings>();
            try
            {
                XmlNodeList dbInboxes = GetSettingNodes("DatabaseInbox");
                if (dbInboxes != null)
                {
                    List<string> inboxNamesList = new List<string>();
                    foreach (XmlNode dbInbox in dbInboxes)
                    {
                        try
                        {
                            DatabaseInboxSettings aSetting = new DatabaseInboxSettings();
                            aSetting.InboxName = dbInbox.SelectSingleNode("./Name").InnerText;
                            // Names are compared after trimming and case-sensitively, and a name
                            // is recorded before its connection string and table are checked; so
                            // for entries ' A' and 'A' only the first is considered, and if it
                            // lacks a TableName the second is skipped as well.
                            if (inboxNamesList.IndexOf(aSetting.InboxName.Trim()) >= 0)
                                continue;

                            inboxNamesList.Add(aSetting.InboxName.Trim());

                            string connString = string.Empty;
                            XmlNode registryNode = dbInbox.SelectSingleNode("./Registry");
                            if (registryNode != null)
                            {
                                string registryWay = registryNode.InnerText;
                                // Same last-backslash split as for folder entries, with the value
                                // name taken from after the last backslash.
                                int keyPos = registryWay.LastIndexOf("\\");
                                string registryKeyName = registryWay.Substring(keyPos + 1, registryWay.Length - keyPos - 1);
                                registryWay = registryWay.Substring(0, Math.Max(keyPos, 0));
                                connString = GetStringSetting(registryWay, registryKeyName);
                            }
                            if (connString == string.Empty)
                            {
                                XmlNode connNode = dbInbox.SelectSingleNode("./ConnectionString");
                                if (connNode != null)
                                {
                                    connString = connNode.InnerText;
                                }
                            }

                            if (connString == string.Empty)
                                continue;

                            XmlNode tableNode = dbInbox.SelectSingleNode("./TableName");
                            string tableName = string.Empty;
                            if (tableNode != null)
                            {
                                tableName = tableNode.InnerText;
                            }

                            // A table name is required too; an entry with a connection string but
                            // no TableName is dropped.
                            if (tableName == string.Empty)
                                continue;

                            aSetting.ConnectionString = connString;
                            aSetting.InboxDBTableName = tableName;
                            inboxDBSettings.Add(aSetting);
                        }
                        catch (Exception)
                        {
                            inboxDBSettings.Clear();
                            throw;
                        }
                    }
                }
            }
            finally
            {
                m_DatabaseInboxes = inboxDBSettings;
            }
        }

        /// <summary>
        /// Returns null when the fragment has no InboxesListing, and the callers then keep an empty
        /// list.
        /// </summary>
        private XmlNodeList GetSettingNodes(string nodeName)
        {
            XmlNode inboxesListingNode = m_SettingsXml.SelectSingleNode("/Instance/InboxesListing");
            if (inboxesListingNode != null)
            {
                return inboxesListingNode.SelectNodes("./" + nodeName);
            }
            else
            {
                return null;
            }
        }

        static private string GetStringSetting(string keyName, string valueName)
        {
            string keyNameEx = keyName;
            if (keyNameEx.StartsWith("\\"))
                keyNameEx = keyNameEx.Substring(1, keyNameEx.Length - 1);

            RegistryKey key;
            if (keyNameEx.StartsWith("HKEY_CURRENT_USER"))
            {
                // Only HKEY_CURRENT_USER is recognised, and every other key is opened under
                // HKEY_LOCAL_MACHINE, without its HKEY_LOCAL_MACHINE prefix. Keys are opened for
                // reading only.
                keyName = keyName.Replace("HKEY_CURRENT_USER\\", string.Empty);
                key = Registry.CurrentUser.OpenSubKey(keyName, false);
            }
            else
            {
                keyName = keyName.Replace("HKEY_LOCAL_MACHINE\\", string.Empty);
                key = Registry.LocalMachine.OpenSubKey(keyName, false);
            }
            try
            {
                // A missing key or value yields an empty string, which callers take as the signal
                // to read the XML element instead; the value must be a string, since any other
                // type makes the cast throw.
                if (key != null && key.GetValue(valueName) != null)
                {
                    return (string)(key.GetValue(valueName, ""));
                }
                return string.Empty;
            }
            finally
            {
                // The key is closed on both the return path and the exception path.
                if (key != null)
                {
                    key.Close();
                }
            }
        }

    }
}
