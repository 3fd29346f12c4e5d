/*
 * Models one installable program group for the updater. Given a FileGroupType, it reads from the
 * local machine registry whether the group is installed, where it lives and whether its files are
 * distributed, then builds the index file and the list of download files for that type. The
 * constructor runs these in a fixed order: registry lookup first, file list second. Both steps
 * read only the type, so setting FileGroupType later re-runs neither. GetRegistryKeyName is the
 * one map from type to subkey name, used both by the lookup and by RegisterFileGroup, which writes
 * a new subkey when the group is not yet marked installed.
 */
using Microsoft.Win32;
using Galmelia.Core.Update.Enums;


namespace Galmelia.Core.Update
{
    public class FileGroup
    {
        private FileGroupType fFileGroupType;
        private string fInstallationPath;
        /// <summary>
        /// Assigned by the registry lookup only for the law texts group; for every other type it
        /// stays null unless a caller uses the setter.
        /// </summary>
        private string fUpdateServerPath;
        /// <summary>
        /// Filled by CreateFiles. It stays null for any type that has no case there, and so does
        /// fIndexFile.
        /// </summary>
        private iVATFile[] fFiles;
        private iVATIndexFile fIndexFile;
        /// <summary>
        /// True only when the group's registry subkey exists, or after RegisterFileGroup has
        /// written it.
        /// </summary>
        private bool fFileGroupInstalled = false;
        /// <summary>
        /// True only when the registry value DistributeFiles is present and equals the integer 1.
        /// </summary>
        private bool fDistributeFiles = false;

        public FileGroup(FileGroupType aFileGroupType)
        {
            this.fFileGroupType = aFileGroupType;

            // The registry settings are read before the file list is built. Neither step uses the
            // other's results, so the order matters only to anyone who makes CreateFiles depend on
            // registry values.
            GetSettingsFromRegistry();
            CreateFiles();

        }

        public FileGroupType FileGroupType
        {
            get { return fFileGroupType; }
            // Changing the type here does not re-read the registry or rebuild Files and IndexFile;
            // those still describe the type given to the constructor.
            set { fFileGroupType = value; }
        }

        public string InstallationPath
        {
            get { return fInstallationPath; }
            set { fInstallationPath = value; }
        }

        public string UpdateServerPath
        {
            get { return fUpdateServerPath; }
            set { fUpdateServerPath = value; }
        }

        /// <summary>
        /// Read-only for callers; it changes only in GetSettingsFromRegistry and RegisterFileGroup.
        /// </summary>
        public bool FileGroupInstalled
        {
            get { return fFileGroupInstalled; }
        }

        public bool DistributeFiles
        {
            get { return fDistributeFiles; }
        }

        public iVATFile[] Files
        {
            get { return fFiles; }
            set { fFiles = value; }
        }

        public iVATIndexFile IndexFile
        {
            get { return fIndexFile; }
        }

        /// <summary>
        /// Maps the group type to the name of its subkey under the installed-programs registry key.
        /// Both the lookup and the registration go through this map, so a type added here is read
        /// and written under the same name.
        /// </summary>
        private string GetRegistryKeyName()
        {
            string name;
            switch (this.fFileGroupType)
            {
                case FileGroupType.ivatAssistant:
                    name = "iVAT Assistant"; break;

                case FileGroupType.ivatShared:
                    name = "iVAT Shared"; break;

                case FileGroupType.ivatAssistantInt:
                    name = "iVAT Assistant Internal"; break;

                case FileGroupType.ivatLawTexts:
                    name = "Law texts"; break;

                case FileGroupType.ivatCDApp:
                    name = "iVAT CDApp"; break;

                case FileGroupType.vatExpert:
                    name = "VAT Expert"; break;

                case FileGroupType.vatAssistant:
                    name = "VAT Assistant"; break;

                case FileGroupType.netShared:
                    name = "NET Shared"; break;

                case FileGroupType.netUpdateTool:
                    name = "NET UpdateTool"; break;

                case FileGroupType.ivatExpertEUServer:
                    name = "iVAT Expert Server EU"; break;

                case FileGroupType.ivatExpertEUClient:
                    name = "iVAT Expert Client EU"; break;

                case FileGroupType.ivatExpertEUStandalone:
                    name = "iVAT Expert EU"; break;

                case FileGroupType.ivatExpertInt:
                    name = "iVAT Expert Internal"; break;

                case FileGroupType.ivatReportingModule:
                    name = "iVAT Reporting Module"; break;

                case FileGroupType.CheckModuleForReporting:
                    name = "Check Module for Reporting"; break;

                case FileGroupType.ivatAssistantClient:
                    name = "iVAT Assistant Client"; break;

                case FileGroupType.ivatAssistantServer:
                    name = "iVAT Assistant Server"; break;

                case FileGroupType.ivatExpertServer:
                    name = "iVAT Expert Server"; break;

                case FileGroupType.ivatExpertClient:
                    name = "iVAT Expert Client"; break;

                case FileGroupType.ivatExpertStandalone:
                    name = "iVAT Expert"; break;

                // An empty name marks a type with no registry subkey. GetSettingsFromRegistry then
                // skips the registry and leaves the group marked not installed.
                default:
                    name = ""; break;
            }
            return name;
        }

        /// <summary>
        /// Fills the installed flag, installation path and distribute flag from the group's subkey
        /// under HKEY_LOCAL_MACHINE, then sets the server path for law texts.
        /// </summary>
        private void GetSettingsFromRegistry()
        {
            string name = GetRegistryKeyName();

            // Reset first so a type with no subkey name, or a missing key, ends up not installed.
            fFileGroupInstalled = false;
            if (name != "")
            {
                name = "SOFTWARE\\VAT Applications\\Update\\InstalledPrograms\\" + name;
                // Opens read-only. OpenSubKey returns null when the subkey does not exist, and a
                // using block with a null resource is allowed, so the null check below decides the
                // outcome.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name, false))
                {
                    // Set true before the check, but the else branch puts it back to false when
                    // the key is missing. The final value therefore follows whether the key
                    // exists.
                    fFileGroupInstalled = true;
                    if (key != null)
                    {
                        
                        // Location is copied only when present; otherwise fInstallationPath keeps
                        // whatever it held before, which is null for a newly constructed group.
                        if (key.GetValue("Location") != null)
                        {
                            fInstallationPath = (string)key.GetValue("Location", "");
                        }

                        fFileGroupInstalled = true;
                        // Default when the DistributeFiles value is absent.
                        fDistributeFiles = false;

                        if (key.GetValue("DistributeFiles") != null)
                        {
                            // The stored value is unboxed as an int. A value of 1 gives true,
                            // while 0 or 2 give false.
                            fDistributeFiles = ((int)key.GetValue("DistributeFiles") == 1);
                        }
                    }
                    else { fFileGroupInstalled = false; }
                }
            }

            // Applies whether or not the group is installed, because it does not depend on the
            // registry.
            if (fFileGroupType == FileGroupType.ivatLawTexts)
            {
                fUpdateServerPath = @"lawtextsupdates/";
            }
        }

        /// <summary>
        /// Records the group as installed at fileGroupPath by creating or opening its subkey under
        /// HKEY_LOCAL_MACHINE. It does nothing when the group is already marked installed, so a
        /// second call cannot move the recorded location.
        /// </summary>
        public void RegisterFileGroup(string fileGroupPath)
        {
            if (!fFileGroupInstalled)
            {
                string registryKeyName = GetRegistryKeyName();
                string basisLocation = @"SOFTWARE\VAT Applications\Update\InstalledPrograms\";
                
                // CreateSubKey opens the key if it exists and creates it otherwise, returning it
                // writable; writing under HKEY_LOCAL_MACHINE needs the matching access rights.
                using (RegistryKey hkcu = Registry.LocalMachine.CreateSubKey(basisLocation))
                {
                    using(RegistryKey key = hkcu.CreateSubKey(registryKeyName))
                    {
                        // Location is written on every registration, replacing any earlier path.
                        key.SetValue("Location", fileGroupPath);
                        // DistributeFiles defaults to 1 and IndexFileName is given a default only
                        // when absent, so values already present in an existing subkey are kept.
                        if (key.GetValue("DistributeFiles") == null) { key.SetValue("DistributeFiles", 1); }
                        if (key.GetValue("IndexFileName") == null) { key.SetValue("IndexFileName", "vatatupdatetool.ivu"); }
                    }
                    // Only the installed flag is updated in memory. InstallationPath and
                    // DistributeFiles keep their earlier values until a new FileGroup is
                    // constructed and reads the registry again.
                    fFileGroupInstalled = true;
                }
            }
        }

        /// <summary>
        /// Builds the index file and the download files for the current type. Each case sizes the
        /// array to exactly the number of entries it assigns, so adding an entry means raising the
        /// size as well.
        /// </summary>
        private void CreateFiles()
        {
            switch (fFileGroupType)
            {
                case FileGroupType.ivatAssistant:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatAssistIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatAssistSt);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatTstrAssistSt);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShrdAssistantSt);
                    break;
                case FileGroupType.ivatShared :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatSharedIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatServer);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatAssistDBSrv);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShared);
                    break;
                
                case FileGroupType.ivatAssistantInt:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatAssistIntIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatAssistStInt);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatTstrAssistStInt);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShrdAssistantStInt);
                    break;

                case FileGroupType.ivatLawTexts:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.lawTextsIndexFile);
                    // Twenty-nine entries, filling indexes 0 to 28.
                    fFiles = new iVATFile[29];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.pf000001000001);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.pf000001000002);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.pf000001000003);
                    fFiles[3] = new iVATFile(ivatDownloadFileType.pf000001000004);
                    fFiles[4] = new iVATFile(ivatDownloadFileType.pf000001000005);
                    fFiles[5] = new iVATFile(ivatDownloadFileType.pf000001000006);
                    fFiles[6] = new iVATFile(ivatDownloadFileType.pf000001000007);
                    fFiles[7] = new iVATFile(ivatDownloadFileType.pf000001000008);
                    fFiles[8] = new iVATFile(ivatDownloadFileType.pf000001000009);
                    fFiles[9] = new iVATFile(ivatDownloadFileType.pf000001000010);
                    fFiles[10] = new iVATFile(ivatDownloadFileType.pf000002000001);
                    fFiles[11] = new iVATFile(ivatDownloadFileType.pf000002000002);
                    fFiles[12] = new iVATFile(ivatDownloadFileType.pf000003000002);
                    fFiles[13] = new iVATFile(ivatDownloadFileType.pf000004000001);
                    fFiles[14] = new iVATFile(ivatDownloadFileType.pf000005000004);
                    fFiles[15] = new iVATFile(ivatDownloadFileType.pf000006000004);
                    fFiles[16] = new iVATFile(ivatDownloadFileType.pf000007000002);
                    fFiles[17] = new iVATFile(ivatDownloadFileType.pf000008000005);
                    fFiles[18] = new iVATFile(ivatDownloadFileType.pf000009000003);
                    fFiles[19] = new iVATFile(ivatDownloadFileType.pf000010000008);
                    fFiles[20] = new iVATFile(ivatDownloadFileType.pf000010000009);
                    fFiles[21] = new iVATFile(ivatDownloadFileType.pf000011000007);
                    fFiles[22] = new iVATFile(ivatDownloadFileType.pf000012000008);
                    fFiles[23] = new iVATFile(ivatDownloadFileType.pf000013000003);
                    fFiles[24] = new iVATFile(ivatDownloadFileType.pf000014000010);
                    fFiles[25] = new iVATFile(ivatDownloadFileType.pf000015000002);
                    fFiles[26] = new iVATFile(ivatDownloadFileType.pf000015000004);
                    fFiles[27] = new iVATFile(ivatDownloadFileType.pf000015000005);
                    fFiles[28] = new iVATFile(ivatDownloadFileType.pf000016000006);
                    break;

                case FileGroupType.ivatCDApp:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.cdAppIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.pfCdApp);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.pfCdAppTaalStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.pfCdAppTaalStrShared);
                    break;

                case FileGroupType.vatExpert:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.vatExpertIndexFile);
                    fFiles = new iVATFile[1];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.vatExpertApp);
                    break;

                case FileGroupType.vatAssistant:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.vatAssistantIndexFile);
                    fFiles = new iVATFile[1];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.vatAssistantApp);
                    break;

                case FileGroupType.netShared :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.nshNETSharedIndexFile);
                    // Four entries here, where most of the other groups have three.
                    fFiles = new iVATFile[4];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.nshIvatServer);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.nshAssistDBSrv);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.nshTstrShared);
                    fFiles[3] = new iVATFile(ivatDownloadFileType.nshInvoiceXML2PDF);
                    break;

                case FileGroupType.netUpdateTool :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.uptUpdateToolIndexFile);
                    fFiles = new iVATFile[1];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.uptUpdateTool);
                    break;

                case FileGroupType.ivatExpertEUServer :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.esvExpertEUServerIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.esvExpertEUServer);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.esvExpertEUServerTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.esvExpertEUServerTStrShared);
                    break;

                case FileGroupType.ivatExpertEUClient :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.eclExpertEUClientIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.eclExpertEUClient);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.eclExpertEUClientTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.eclExpertEUClientTStrShared);
                    break;

                case FileGroupType.ivatExpertEUStandalone :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.estExpertEUStandaloneIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.estExpertEUStandalone);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.estExpertEUStandaloneTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.estExpertEUStandaloneTStrShared);
                    break;
                
                case FileGroupType.ivatExpertInt:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatExpertIntIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatExpertStInt);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatTstrExpertStInt);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShrdExpertStInt);
                    break;

                case FileGroupType.ivatReportingModule:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatReportingModuleIndexFile);
                    fFiles = new iVATFile[1];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatReportingModuleExe);
                    break;

                case FileGroupType.CheckModuleForReporting: 
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.CheckModuleForReportingIndexFile);
                    // Two entries, filling indexes 0 and 1.
                    fFiles = new iVATFile[2];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.CheckModuleForReportingExe);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.CLCheckModuleForReportingExe);
                    break;
                    
                case FileGroupType.ivatAssistantClient:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatAssistClientIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatAssistClient);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatTstrAssistClient);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShrdAssistantClient);
                    break;

                case FileGroupType.ivatAssistantServer:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.ivatAssistServerIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.ivatAssistServer);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.ivatTstrAssistServer);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.ivatTstrShrdAssistantServer);
                    break;

                case FileGroupType.ivatExpertServer:
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.esvExpertServerIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.esvExpertServer);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.esvExpertServerTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.esvExpertServerTStrShared);
                    break;

                case FileGroupType.ivatExpertClient :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.eclExpertClientIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.eclExpertClient);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.eclExpertClientTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.eclExpertClientTStrShared);
                    break;

                case FileGroupType.ivatExpertStandalone :
                    fIndexFile = new iVATIndexFile(ivatDownloadFileType.estExpertStandaloneIndexFile);
                    fFiles = new iVATFile[3];
                    fFiles[0] = new iVATFile(ivatDownloadFileType.estExpertStandalone);
                    fFiles[1] = new iVATFile(ivatDownloadFileType.estExpertStandaloneTStr);
                    fFiles[2] = new iVATFile(ivatDownloadFileType.estExpertStandaloneTStrShared);
                    // There is no default case, so an unlisted type leaves both fFiles and
                    // fIndexFile null.
                    break;
            }
        }
    }
}
