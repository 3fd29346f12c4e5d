/*
 * Maps each download file type to three file names and holds them, with a version string, for one
 * downloadable file. The three names are the name on the client disk, the package name in the
 * update folder, and the entry name inside that package. The constructor fills the names from
 * three static switch tables, then passes the object to an application-settings call, so
 * subclasses start with the names already set. Properties let callers overwrite the names and the
 * version afterwards, while the type stays fixed. The static GetFileType reverses the
 * update-folder table by scanning every enum value until one yields the given package name.
 */
using System;
using Galmelia.Core.Update.Enums;
using Galmelia.Core.Update.SettingsClasses;

namespace Galmelia.Core.Update.BaseClasses
{
  /// <summary>
  /// Basisklasse für alle ivatDownloadFileDefault-Objekte
  /// Diese Klasse repräsentiert die Datenelemente der einzelnen Dateien, die man sich
  /// runterladen kann (iVAT.exe, TaalStr.txt, iVATServer.exe, etc..). Man benutzt diese Daten auf dem Client
  /// zum Download.
  /// </summary>
  public abstract class iVATDownloadFileDefault
  {
    #region Datenmember

    //Der Dateityp, der durch die Klasse repräsentiert wird
    private ivatDownloadFileType fFileType;

    //Der Dateiname der Datei auf der Festplatte
    private string fFileName;

    //Der Dateiname der Datei im Updateordner
    private string fUpdateFileName;

    //Der Dateiname in der Zip-Datei, falls vorhanden (sonst leer)
    private string fFileInZipName;

    //Die Version der zur Verfügung stehenden Datei
    private string fFileVersion;

    #endregion Daten

    #region Konstruktoren/Destruktoren

    /// <summary>
    /// Konstruktor der Klasse iVATDownloadFileDefault
    /// Initialisiert die Dateinamen automatisch in Abhängigkeit vom Typ des Objekts
    /// </summary>
    /// <param name="aFileType">Die Art der Datei</param>
    public iVATDownloadFileDefault(ivatDownloadFileType aFileType)
    {
      // The type is stored first because the three lookups below read it from the field. It has no
      // setter, so it stays fixed for the object's lifetime even if the names are changed later.
      this.fFileType = aFileType;
      // The three lookups are static switch tables keyed on the same type and share no state, so
      // their order among themselves does not matter. A type missing from a table leaves that name
      // as an empty string, never null.
      this.fFileName = GetFileName(this.fFileType);
      this.fUpdateFileName = GetUpdateFileName(this.fFileType);
      this.fFileInZipName = GetFileInZipName(this.fFileType);
      // This runs last so that the callee sees the type and all three names already filled.
      // Because it is called from the abstract base constructor, a derived class's field
      // initializers have run but its constructor body has not. This constructor never assigns
      // FileVersion. Any value it holds after construction comes from this call or a later setter;
      // otherwise it stays null.
      iVATApplicationSettings.getIvatFileSettings(this);
    }

    #endregion Konstruktoren/Destruktoren

    #region Eigenschaften

    /// <summary>
    /// Getter/Setter der Eigenschaft FileName des Objekts
    /// </summary>
    public string FileName
    {
      // Starts as the GetFileName table value but can be replaced by the settings call or by any
      // caller. Nothing checks it against FileType again.
      get { return this.fFileName; }
      set { this.fFileName = value; }
    }

    /// <summary>
    /// Getter/Setter der Eigenschaft UpdateFileName des Objekts
    /// </summary>
    public string UpdateFileName
    {
      // Once this is changed, GetFileType(UpdateFileName) returns this object's FileType only if
      // the new value is also the table entry for that type.
      get { return this.fUpdateFileName; }
      set { this.fUpdateFileName = value; }
    }

    /// <summary>
    /// Getter/Setter der Eigenschaft FileInZipName des Objekts
    /// </summary>
    public string FileInZipName
    {
      // Empty for types whose zip-table entry is blank or missing, for example vatExpertApp and
      // uptUpdateTool.
      get { return this.fFileInZipName; }
      set { this.fFileInZipName = value; }
    }

    /// <summary>
    /// Stores any string, null included, with no format check. calculateVersion below treats a hash
    /// string as the version, unchanged.
    /// </summary>
    public string FileVersion
    {
      get { return this.fFileVersion; }
      set { this.fFileVersion = value; }
    }

    /// <summary>
    /// Getter Eigenschaft FileType
    /// Der Dateityp, der durch die Klasse repräsentiert wird (kein Setter, da nur für interne Zwecke)
    /// </summary>
    public ivatDownloadFileType FileType
    {
      // Read-only. Only the constructor assigns the backing field, so the type cannot drift away
      // from the names chosen for it at construction.
      get { return this.fFileType; }
    }

    #endregion Eigenschaften

    #region Methoden

    /// <summary>
    /// Liefert den Dateinamen einer Datei auf dem Client in Abhängigkeit von ihrem Typ.
    /// </summary>
    /// <param name="aFileType">Die Art der Datei, zu der der Name ermittelt werden soll</param>
    /// <returns>Der Dateiname, oder ein leerer String, falls der Typ hier nicht aufgeführt ist.</returns>
    private static string GetFileName(ivatDownloadFileType aFileType)
    {
      // Result for every type not listed below. The switch has no default branch, so an unlisted
      // type returns this empty string.
      string retVal = "";

      // Several types share one disk name. The executables of the Assist, Intranet, Server and
      // Client groups all map to the same exe name, and their text files to the same pair of
      // names. The disk name alone therefore does not identify a type; the update-folder name
      // distinguishes most of them.
      switch (aFileType)
      {
        //iVAT.exe-Asssistent
        case ivatDownloadFileType.ivatAssistIndexFile:
          // Index files ending in ".ivu" have the same name in this table, in the update-folder
          // table and in the zip table. They are used as they are, not unpacked from a package.
          retVal = "assist.ivu";
          break;

        case ivatDownloadFileType.ivatAssistSt:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistSt:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantSt:
          retVal = "TaalStrShared.txt";
          break;

        //iVAT.exe-Asssistent Intranet 
        case ivatDownloadFileType.ivatAssistIntIndexFile:
          // The Intranet group follows the same layout as the group above: one index file, one
          // executable and two text files.
          retVal = "assistin.ivu";
          break;

        case ivatDownloadFileType.ivatAssistStInt:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistStInt:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantStInt:
          retVal = "TaalStrShared.txt";
          break;


        //iVAT.exe-Asssistent Server
        case ivatDownloadFileType.ivatAssistServerIndexFile:
          // The Server group repeats the executable and text-file names of the groups above; only
          // its index file name differs.
          retVal = "assistsv.ivu";
          break;

        case ivatDownloadFileType.ivatAssistServer:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistServer:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantServer:
          retVal = "TaalStrShared.txt";
          break;

        //iVAT.exe-Asssistent Client
        case ivatDownloadFileType.ivatAssistClientIndexFile:
          retVal = "assistcl.ivu";
          break;

        case ivatDownloadFileType.ivatAssistClient:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistClient:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantClient:
          retVal = "TaalStrShared.txt";
          break;


        //iVATServer.exe (von AssistantDataServer getrennt)
        case ivatDownloadFileType.ivatSharedIndexFile:
          // The nsh group further down repeats this group's four disk names for its index, server,
          // data-server and shared-text types, and adds one library.
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.ivatServer:
          retVal = "iVATServer.exe";
          break;

        case ivatDownloadFileType.ivatAssistDBSrv:
          retVal = "AssistantDataServer.exe";
          break;


        case ivatDownloadFileType.ivatTstrShared:
          retVal = "TaalStrShared.txt";
          break;

        //Gesetzestextdateien
        case ivatDownloadFileType.lawTextsIndexFile:
          // For each law-text entry from here on, the name is the enum member name without its
          // "pf" prefix, followed by ".zip". The update-folder and zip tables return the identical
          // string, so the downloaded archive is itself the stored file.
          retVal = "lawtexts.ivu";
          break;

        case ivatDownloadFileType.pf000001000001:
          retVal = "000001000001.zip";
          break;

        case ivatDownloadFileType.pf000001000002:
          retVal = "000001000002.zip";
          break;

        case ivatDownloadFileType.pf000001000003:
          retVal = "000001000003.zip";
          break;

        case ivatDownloadFileType.pf000001000004:
          retVal = "000001000004.zip";
          break;

        case ivatDownloadFileType.pf000001000005:
          retVal = "000001000005.zip";
          break;

        case ivatDownloadFileType.pf000001000006:
          retVal = "000001000006.zip";
          break;

        case ivatDownloadFileType.pf000001000007:
          retVal = "000001000007.zip";
          break;

        case ivatDownloadFileType.pf000001000008:
          retVal = "000001000008.zip";
          break;

        case ivatDownloadFileType.pf000001000009:
          retVal = "000001000009.zip";
          break;

        case ivatDownloadFileType.pf000001000010:
          retVal = "000001000010.zip";
          break;

        case ivatDownloadFileType.pf000002000001:
          retVal = "000002000001.zip";
          break;

        case ivatDownloadFileType.pf000002000002:
          retVal = "000002000002.zip";
          break;

        // A new law-text type needs the same case in all three tables. A type missing from
        // GetUpdateFileName gets an empty package name and cannot be returned by GetFileType for a
        // real file name.
        case ivatDownloadFileType.pf000003000002:
          retVal = "000003000002.zip";
          break;

        case ivatDownloadFileType.pf000004000001:
          retVal = "000004000001.zip";
          break;

        case ivatDownloadFileType.pf000005000004:
          retVal = "000005000004.zip";
          break;

        case ivatDownloadFileType.pf000006000004:
          retVal = "000006000004.zip";
          break;

        case ivatDownloadFileType.pf000007000002:
          retVal = "000007000002.zip";
          break;

        case ivatDownloadFileType.pf000008000005:
          retVal = "000008000005.zip";
          break;

        case ivatDownloadFileType.pf000009000003:
          retVal = "000009000003.zip";
          break;

        case ivatDownloadFileType.pf000010000008:
          retVal = "000010000008.zip";
          break;

        case ivatDownloadFileType.pf000010000009:
          retVal = "000010000009.zip";
          break;

        case ivatDownloadFileType.pf000011000007:
          retVal = "000011000007.zip";
          break;

        case ivatDownloadFileType.pf000012000008:
          retVal = "000012000008.zip";
          break;

        case ivatDownloadFileType.pf000013000003:
          retVal = "000013000003.zip";
          break;

        case ivatDownloadFileType.pf000014000010:
          retVal = "000014000010.zip";
          break;

        case ivatDownloadFileType.pf000015000002:
          retVal = "000015000002.zip";
          break;

        case ivatDownloadFileType.pf000015000004:
          retVal = "000015000004.zip";
          break;

        case ivatDownloadFileType.pf000015000005:
          retVal = "000015000005.zip";
          break;

        case ivatDownloadFileType.pf000016000006:
          retVal = "000016000006.zip";
          break;

        // Unlike the text files of the other groups, this group's two text-file names are written
        // in lowercase. The strings are returned exactly as spelled here.
        case ivatDownloadFileType.cdAppIndexFile:
          retVal = "cdapp.ivu";
          break;

        case ivatDownloadFileType.pfCdApp:
          retVal = "cdapp.exe";
          break;

        case ivatDownloadFileType.pfCdAppTaalStr:
          retVal = "taalstr.txt";
          break;

        case ivatDownloadFileType.pfCdAppTaalStrShared:
          retVal = "taalstrshared.txt";
          break;
        //-----------------------------------------------------------------------
        //VatRATErmitteln.exe
        case ivatDownloadFileType.vatExpertIndexFile:
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatExpertApp:
          // Written out explicitly, but it gives the same empty result as an unlisted type. The
          // zip table is also empty for this type; only the update-folder table gives it a package
          // name.
          retVal = "";
          break;
        //-----------------------------------------------------------------------

        //RATErmittlungassistentclient.exe
        case ivatDownloadFileType.vatAssistantIndexFile:
          // This index type maps to the same name as vatExpertIndexFile in all three tables, and
          // the app type below does the same with vatExpertApp.
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatAssistantApp:
          retVal = "";
          break;
        //-----------------------------------------------------------------------

        case ivatDownloadFileType.nshNETSharedIndexFile:
          // These names match the ivatSharedIndexFile group exactly, so the two groups share one
          // index file and the same files on disk.
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.nshIvatServer:
          retVal = "iVATServer.exe";
          break;

        case ivatDownloadFileType.nshAssistDBSrv:
          retVal = "AssistantDataServer.exe";
          break;

        case ivatDownloadFileType.nshTstrShared:
          retVal = "TaalStrShared.txt";
          break;

        case ivatDownloadFileType.nshInvoiceXML2PDF:
          // The only library in the table. Its disk name and its zip entry name are identical; the
          // package in the update folder swaps the extension for ".zip".
          retVal = "InvoiceXML2PDF.dll";
          break;

        //GalmeliaUpdateTool(.exe)
        case ivatDownloadFileType.uptUpdateToolIndexFile:
          retVal = "GalmeliaUpdateTool.ivu";
          break;
        case ivatDownloadFileType.uptUpdateTool:
          // Same layout as vatExpertApp: the disk name and the zip entry are empty, and only the
          // update-folder table names a package.
          retVal = "";
          break;

        //RatErmittlungserver.exe
        case ivatDownloadFileType.esvExpertEUServerIndexFile:
          // The EU server, EU client and EU standalone groups each hold one index file, one
          // executable and two text files. Their executables share the disk name used by the
          // Assist groups.
          retVal = "expsereu.ivu";
          break;

        case ivatDownloadFileType.esvExpertEUServer:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //RATErmittlung.exe
        case ivatDownloadFileType.eclExpertEUClientIndexFile:
          // The index file names differ between the client, server and standalone groups, while
          // the executable and text-file names are the same for all three.
          retVal = "expclieu.ivu";
          break;

        case ivatDownloadFileType.eclExpertEUClient:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //VATErmittlung.exe
        case ivatDownloadFileType.estExpertEUStandaloneIndexFile:
          retVal = "experteu.ivu";
          break;

        case ivatDownloadFileType.estExpertEUStandalone:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //VatRATErmitteln.exe Intranet 
        case ivatDownloadFileType.ivatExpertIntIndexFile:
          // This Intranet group of the expert application follows the same four-entry pattern as
          // the Assist Intranet group.
          retVal = "expertin.ivu";
          break;

        case ivatDownloadFileType.ivatExpertStInt:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.ivatTstrExpertStInt:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdExpertStInt:
          retVal = "TaalStrShared.txt";
          break;


        //GalmeLiaErmittlungsserver.exe
        case ivatDownloadFileType.esvExpertServerIndexFile:
          // The server, client and standalone expert groups below repeat the layout of their EU
          // counterparts, with different index file names.
          retVal = "expertsv.ivu";
          break;

        case ivatDownloadFileType.esvExpertServer:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.esvExpertServerTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.esvExpertServerTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //GalmeLiaErmittlung.exe
        case ivatDownloadFileType.eclExpertClientIndexFile:
          retVal = "expertcl.ivu";
          break;

        case ivatDownloadFileType.eclExpertClient:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.eclExpertClientTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.eclExpertClientTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //VATErmittlung.exe
        case ivatDownloadFileType.estExpertStandaloneIndexFile:
          // The standalone expert index file; the standalone EU group above uses a different index
          // file name.
          retVal = "expert.ivu";
          break;

        case ivatDownloadFileType.estExpertStandalone:
          retVal = "ivat.exe";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStr:
          retVal = "TaalStr.txt";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStrShared:
          retVal = "TaalStrShared.txt";
          break;

        //ReportingModule.exe
        case ivatDownloadFileType.ivatReportingModuleIndexFile:
          // For example, the reporting executable has the disk name "ReportingModule.exe", the
          // update-folder name "reportmod.zip" and the zip entry "reportmod.exe". The three names
          // are related only through these tables, not derived from one another.
          retVal = "reportmodu.ivu";
          break;

        case ivatDownloadFileType.ivatReportingModuleExe:
          retVal = "ReportingModule.exe";
          break;

        case ivatDownloadFileType.CheckModuleForReportingIndexFile:
          retVal = "checkmodul.ivu";
          break;

        // The check module has an index file above, but the second check executable below has no
        // index-file case of its own in this table.
        case ivatDownloadFileType.CheckModuleForReportingExe:
          retVal = "ReportingCheck.exe";
          break;

		// The disk name of this type has a different form from its package name "clchckmod.zip"
		// and its zip entry "clchckmod.exe". Only this table links them.
		case ivatDownloadFileType.CLCheckModuleForReportingExe:
          retVal = "rccl.exe";
          break;
      }
      // Returns either the value set in a case or the initial empty string; it is never null.
      return retVal;
    }

    /// <summary>
    /// Liefert den Dateinamen im Updateordner.
    /// </summary>
    /// <param name="aFileType">Der FileType der Datei</param>
    /// <returns>Der Dateiname im Updateordner, oder ein leerer String, falls der Typ hier nicht aufgeführt ist</returns>
    private static string GetUpdateFileName(ivatDownloadFileType aFileType)
    {
      // Empty for unlisted types. GetFileType matches on this table, so an unlisted type can only
      // be matched by an empty file name.
      string retVal = "";

      // Applications and text files map to ".zip" packages, while ".ivu" index files and law-text
      // archives keep the name they have in the other two tables.
      switch (aFileType)
      {
        case ivatDownloadFileType.ivatAssistIndexFile:
          retVal = "assist.ivu";
          break;

        case ivatDownloadFileType.ivatAssistSt:
          // A package name generally shares its stem with the zip entry in GetFileInZipName, which
          // adds ".exe" or ".txt" in place of ".zip".
          retVal = "ivatassist.zip";
          break;

        case ivatDownloadFileType.ivatTstrAssistSt:
          retVal = "tstrassist.zip";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantSt:
          retVal = "tstrshdass.zip";
          break;

        case ivatDownloadFileType.ivatAssistIntIndexFile:
          retVal = "assistin.ivu";
          break;

        case ivatDownloadFileType.ivatAssistStInt:
          retVal = "ivatasstin.zip";
          break;

        case ivatDownloadFileType.ivatTstrAssistStInt:
          retVal = "tstrasstin.zip";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantStInt:
          // This package name is also returned for ivatTstrShrdAssistantClient further down. For
          // that name, GetFileType returns whichever of the two types comes first in enum order.
          retVal = "tstrshdacl.zip";
          break;

        case ivatDownloadFileType.ivatAssistServerIndexFile:
          retVal = "assistsv.ivu";
          break;

        case ivatDownloadFileType.ivatAssistServer:
          retVal = "ivatasstsv.zip";
          break;

        case ivatDownloadFileType.ivatTstrAssistServer:
          retVal = "tstrasstsv.zip";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantServer:
          retVal = "tstrshdasv.zip";
          break;

        case ivatDownloadFileType.ivatAssistClientIndexFile:
          retVal = "assistcl.ivu";
          break;

        case ivatDownloadFileType.ivatAssistClient:
          retVal = "ivatasstcl.zip";
          break;

        case ivatDownloadFileType.ivatTstrAssistClient:
          retVal = "tstrasstcl.zip";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantClient:
          retVal = "tstrshdacl.zip";
          break;

        // This index name is shared with nshNETSharedIndexFile, and the following package names
        // are shared with the nsh group. A reverse lookup of any of them yields the member that
        // comes first in enum order.
        case ivatDownloadFileType.ivatSharedIndexFile:
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.ivatServer:
          retVal = "ivatserver.zip";
          break;

        case ivatDownloadFileType.ivatAssistDBSrv:
          retVal = "assisdbsrv.zip";
          break;

        case ivatDownloadFileType.ivatTstrShared:
          retVal = "tstrshared.zip";
          break;

        // Law-text types map to the same ".zip" name as in the other two tables, so the
        // update-folder name equals the stored file name.
        case ivatDownloadFileType.lawTextsIndexFile:
          retVal = "lawtexts.ivu";
          break;
        case ivatDownloadFileType.pf000001000001:
          retVal = "000001000001.zip";
          break;

        case ivatDownloadFileType.pf000001000002:
          retVal = "000001000002.zip";
          break;

        case ivatDownloadFileType.pf000001000003:
          retVal = "000001000003.zip";
          break;

        case ivatDownloadFileType.pf000001000004:
          retVal = "000001000004.zip";
          break;

        case ivatDownloadFileType.pf000001000005:
          retVal = "000001000005.zip";
          break;

        case ivatDownloadFileType.pf000001000006:
          retVal = "000001000006.zip";
          break;

        case ivatDownloadFileType.pf000001000007:
          retVal = "000001000007.zip";
          break;

        case ivatDownloadFileType.pf000001000008:
          retVal = "000001000008.zip";
          break;

        case ivatDownloadFileType.pf000001000009:
          retVal = "000001000009.zip";
          break;

        case ivatDownloadFileType.pf000001000010:
          retVal = "000001000010.zip";
          break;

        case ivatDownloadFileType.pf000002000001:
          retVal = "000002000001.zip";
          break;

        case ivatDownloadFileType.pf000002000002:
          retVal = "000002000002.zip";
          break;

        case ivatDownloadFileType.pf000003000002:
          retVal = "000003000002.zip";
          break;

        case ivatDownloadFileType.pf000004000001:
          retVal = "000004000001.zip";
          break;

        case ivatDownloadFileType.pf000005000004:
          retVal = "000005000004.zip";
          break;

        case ivatDownloadFileType.pf000006000004:
          retVal = "000006000004.zip";
          break;

        case ivatDownloadFileType.pf000007000002:
          retVal = "000007000002.zip";
          break;

        case ivatDownloadFileType.pf000008000005:
          retVal = "000008000005.zip";
          break;

        case ivatDownloadFileType.pf000009000003:
          retVal = "000009000003.zip";
          break;

        case ivatDownloadFileType.pf000010000008:
          retVal = "000010000008.zip";
          break;

        case ivatDownloadFileType.pf000010000009:
          retVal = "000010000009.zip";
          break;

        case ivatDownloadFileType.pf000011000007:
          retVal = "000011000007.zip";
          break;

        case ivatDownloadFileType.pf000012000008:
          retVal = "000012000008.zip";
          break;

        case ivatDownloadFileType.pf000013000003:
          retVal = "000013000003.zip";
          break;

        case ivatDownloadFileType.pf000014000010:
          retVal = "000014000010.zip";
          break;

        case ivatDownloadFileType.pf000015000002:
          retVal = "000015000002.zip";
          break;

        case ivatDownloadFileType.pf000015000004:
          retVal = "000015000004.zip";
          break;

        case ivatDownloadFileType.pf000015000005:
          retVal = "000015000005.zip";
          break;

        case ivatDownloadFileType.pf000016000006:
          retVal = "000016000006.zip";
          break;

        case ivatDownloadFileType.cdAppIndexFile:
          retVal = "cdapp.ivu";
          break;

        case ivatDownloadFileType.pfCdApp:
          // For example, the cdApp executable is packaged as "cdappexe.zip", holds the entry
          // "cdappexe.exe" and is stored on disk as "cdapp.exe".
          retVal = "cdappexe.zip";
          break;

        case ivatDownloadFileType.pfCdAppTaalStr:
          retVal = "tstrcdapp.zip";
          break;

        case ivatDownloadFileType.pfCdAppTaalStrShared:
          retVal = "tsshcdapp.zip";
          break;
        //-----------------------------------------------------------------------
        //GalmeLiaErmitteln.exe
        case ivatDownloadFileType.vatExpertIndexFile:
          // vatAssistantIndexFile below uses this name as well, and the two app types share one
          // package name. Only the member that comes first in enum order can be returned by
          // GetFileType for these names.
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatExpertApp:
          // For this type, this package name is the only non-empty entry across the three tables.
          retVal = "vatexpertupdate.zip";
          break;
        //-----------------------------------------------------------------------

        //RATErmittlungassistentclient.exe
        case ivatDownloadFileType.vatAssistantIndexFile:
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatAssistantApp:
          retVal = "vatexpertupdate.zip";
          break;
        //-----------------------------------------------------------------------


        case ivatDownloadFileType.nshNETSharedIndexFile:
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.nshIvatServer:
          retVal = "ivatserver.zip";
          break;

        case ivatDownloadFileType.nshAssistDBSrv:
          retVal = "assisdbsrv.zip";
          break;

        case ivatDownloadFileType.nshTstrShared:
          retVal = "tstrshared.zip";
          break;

        case ivatDownloadFileType.nshInvoiceXML2PDF:
          // The package holding the library. Its zip entry and its disk name are both the plain
          // ".dll" name.
          retVal = "InvoiceXML2PDF.zip";
          break;

        //GalmeliaUpdateTool
        case ivatDownloadFileType.uptUpdateToolIndexFile:
          retVal = "GalmeliaUpdateTool.ivu";
          break;

        case ivatDownloadFileType.uptUpdateTool:
          // As with vatExpertApp, only this table gives the update tool a name; its disk name and
          // zip entry are empty.
          retVal = "GalmeliaUpdateTool.zip";
          break;

        case ivatDownloadFileType.esvExpertEUServerIndexFile:
          retVal = "expsereu.ivu";
          break;

        case ivatDownloadFileType.esvExpertEUServer:
          // Within each group the executable, text and shared-text packages share one suffix and
          // differ by prefix. For this group: "ivatexpeusv.zip", "tstrexpeusv.zip" and
          // "tsshexpeusv.zip".
          retVal = "ivatexpeusv.zip";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStr:
          retVal = "tstrexpeusv.zip";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStrShared:
          retVal = "tsshexpeusv.zip";
          break;

        case ivatDownloadFileType.eclExpertEUClientIndexFile:
          retVal = "expclieu.ivu";
          break;

        case ivatDownloadFileType.eclExpertEUClient:
          retVal = "ivatexpeucl.zip";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStr:
          retVal = "tstrexpeucl.zip";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStrShared:
          retVal = "tsshexpeucl.zip";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneIndexFile:
          retVal = "experteu.ivu";
          break;

        case ivatDownloadFileType.estExpertEUStandalone:
          retVal = "ivatexpeu.zip";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStr:
          retVal = "tstrexpeu.zip";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStrShared:
          retVal = "tsshexpeu.zip";
          break;

        case ivatDownloadFileType.ivatExpertIntIndexFile:
          retVal = "expertin.ivu";
          break;

        // The Intranet expert packages follow the same prefix and suffix pattern, with the suffix
        // "expin".
        case ivatDownloadFileType.ivatExpertStInt:
          retVal = "ivatexpin.zip";
          break;

        case ivatDownloadFileType.ivatTstrExpertStInt:
          retVal = "tstrexpin.zip";
          break;

        case ivatDownloadFileType.ivatTstrShrdExpertStInt:
          retVal = "tsshexpin.zip";
          break;

        case ivatDownloadFileType.esvExpertServerIndexFile:
          retVal = "expertsv.ivu";
          break;

        case ivatDownloadFileType.esvExpertServer:
          retVal = "ivatexpsv.zip";
          break;

        case ivatDownloadFileType.esvExpertServerTStr:
          retVal = "tstrexpsv.zip";
          break;

        case ivatDownloadFileType.esvExpertServerTStrShared:
          retVal = "tsshexpsv.zip";
          break;

        ////VAT-Ermittlung Client
        case ivatDownloadFileType.eclExpertClientIndexFile:
          // The client group uses the suffix "expcl". The zip table below gives the matching
          // entries "ivatexpcl.exe", "tstrexpcl.txt" and "tsshexpcl.txt".
          retVal = "expertcl.ivu";
          break;

        case ivatDownloadFileType.eclExpertClient:
          retVal = "ivatexpcl.zip";
          break;

        case ivatDownloadFileType.eclExpertClientTStr:
          retVal = "tstrexpcl.zip";
          break;

        case ivatDownloadFileType.eclExpertClientTStrShared:
          retVal = "tsshexpcl.zip";
          break;

        ////VAT-Ermittlung Standalone
        case ivatDownloadFileType.estExpertStandaloneIndexFile:
          retVal = "expert.ivu";
          break;

        // The standalone group uses the suffix "expst", following the same pattern as the other
        // expert groups.
        case ivatDownloadFileType.estExpertStandalone:
          retVal = "ivatexpst.zip";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStr:
          retVal = "tstrexpst.zip";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStrShared:
          retVal = "tsshexpst.zip";
          break;

        //ReportingModule
        case ivatDownloadFileType.ivatReportingModuleIndexFile:
          retVal = "reportmodu.ivu";
          break;

        case ivatDownloadFileType.ivatReportingModuleExe:
          // The reporting module package. GetFileType("reportmod.zip") returns
          // ivatReportingModuleExe, provided no member earlier in enum order maps to the same
          // name.
          retVal = "reportmod.zip";
          break;

        case ivatDownloadFileType.CheckModuleForReportingIndexFile:
          retVal = "checkmodul.ivu";
          break;

        case ivatDownloadFileType.CheckModuleForReportingExe:
          retVal = "checkmodu.zip";
          break;

		case ivatDownloadFileType.CLCheckModuleForReportingExe:
          // The last mapped type. Enum members added after it need cases here and in the two other
          // tables, or their names stay empty.
          retVal = "clchckmod.zip";
          break;
      }
      // Always a non-null string, so the comparison in GetFileType never sees null from this side.
      return retVal;
    }

    /// <summary>
    /// Liefert den Dateinamen in der Zip-Datei.
    /// Wenn der Typ hier nicht aufgeführt ist, wird ein leerer String der Länge 0 zurückgegeben
    /// </summary>
    /// <param name="aFileType">Die Datei</param>
    /// <returns>Den Namen in der Zip-Datei, sonst Länge 0</returns>
    private static string GetFileInZipName(ivatDownloadFileType aFileType)
    {
      // Empty for unlisted types and for the app types that have no inner entry. The documented
      // result of length 0 is this initial value.
      string retVal = "";

      switch (aFileType)
      {
        //Zip AssistantApp
        case ivatDownloadFileType.ivatAssistIndexFile:
          // Index entries repeat the ".ivu" name unchanged, matching the other two tables.
          retVal = "assist.ivu";
          break;

        case ivatDownloadFileType.ivatAssistSt:
          // An application entry is its package stem with ".exe", and a text entry is the stem
          // with ".txt". This lets a package be opened and its single entry located from these two
          // tables alone.
          retVal = "ivatassist.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistSt:
          retVal = "tstrassist.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantSt:
          retVal = "tstrshdass.txt";
          break;

        //Zip AssistantApp Intranet
        case ivatDownloadFileType.ivatAssistIntIndexFile:
          retVal = "assistin.ivu";
          break;

        case ivatDownloadFileType.ivatAssistStInt:
          retVal = "ivatasstin.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistStInt:
          retVal = "tstrasstin.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantStInt:
          // This entry name is also returned for ivatTstrShrdAssistantClient below, matching the
          // shared package name in the update-folder table.
          retVal = "tstrshdacl.txt";
          break;


        //Zip AssistantApp Server
        case ivatDownloadFileType.ivatAssistServerIndexFile:
          retVal = "assistsv.ivu";
          break;

        case ivatDownloadFileType.ivatAssistServer:
          retVal = "ivatasstsv.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistServer:
          retVal = "tstrasstsv.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantServer:
          retVal = "tstrshdasv.txt";
          break;

        //Zip AssistantApp Client
        case ivatDownloadFileType.ivatAssistClientIndexFile:
          retVal = "assistcl.ivu";
          break;

        case ivatDownloadFileType.ivatAssistClient:
          retVal = "ivatasstcl.exe";
          break;

        case ivatDownloadFileType.ivatTstrAssistClient:
          retVal = "tstrasstcl.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdAssistantClient:
          retVal = "tstrshdacl.txt";
          break;


        //Zip NETShared, nur von iVATServer.exe bzw. AssistantDataServer.exe benutzt
        case ivatDownloadFileType.ivatSharedIndexFile:
          // These four entries match the nsh group further down for the same files.
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.ivatServer:
          retVal = "ivatserver.exe";
          break;

        case ivatDownloadFileType.ivatAssistDBSrv:
          retVal = "assisdbsrv.exe";
          break;

        case ivatDownloadFileType.ivatTstrShared:
          retVal = "tstrshared.txt";
          break;
        //Gesetzestextdateien
        case ivatDownloadFileType.lawTextsIndexFile:
          retVal = "lawtexts.ivu";
          break;

        case ivatDownloadFileType.pf000001000001:
          // Law-text archives are not unpacked into a differently named file: the entry name
          // equals the package name and the disk name.
          retVal = "000001000001.zip";
          break;

        case ivatDownloadFileType.pf000001000002:
          retVal = "000001000002.zip";
          break;

        case ivatDownloadFileType.pf000001000003:
          retVal = "000001000003.zip";
          break;

        case ivatDownloadFileType.pf000001000004:
          retVal = "000001000004.zip";
          break;

        case ivatDownloadFileType.pf000001000005:
          retVal = "000001000005.zip";
          break;

        case ivatDownloadFileType.pf000001000006:
          retVal = "000001000006.zip";
          break;

        case ivatDownloadFileType.pf000001000007:
          retVal = "000001000007.zip";
          break;

        case ivatDownloadFileType.pf000001000008:
          retVal = "000001000008.zip";
          break;

        case ivatDownloadFileType.pf000001000009:
          retVal = "000001000009.zip";
          break;

        case ivatDownloadFileType.pf000001000010:
          retVal = "000001000010.zip";
          break;

        case ivatDownloadFileType.pf000002000001:
          retVal = "000002000001.zip";
          break;

        case ivatDownloadFileType.pf000002000002:
          retVal = "000002000002.zip";
          break;

        case ivatDownloadFileType.pf000003000002:
          retVal = "000003000002.zip";
          break;

        case ivatDownloadFileType.pf000004000001:
          retVal = "000004000001.zip";
          break;

        case ivatDownloadFileType.pf000005000004:
          retVal = "000005000004.zip";
          break;

        case ivatDownloadFileType.pf000006000004:
          retVal = "000006000004.zip";
          break;

        case ivatDownloadFileType.pf000007000002:
          retVal = "000007000002.zip";
          break;

        case ivatDownloadFileType.pf000008000005:
          retVal = "000008000005.zip";
          break;

        case ivatDownloadFileType.pf000009000003:
          retVal = "000009000003.zip";
          break;

        case ivatDownloadFileType.pf000010000008:
          retVal = "000010000008.zip";
          break;

        case ivatDownloadFileType.pf000010000009:
          retVal = "000010000009.zip";
          break;

        case ivatDownloadFileType.pf000011000007:
          retVal = "000011000007.zip";
          break;

        case ivatDownloadFileType.pf000012000008:
          retVal = "000012000008.zip";
          break;

        case ivatDownloadFileType.pf000013000003:
          retVal = "000013000003.zip";
          break;

        case ivatDownloadFileType.pf000014000010:
          retVal = "000014000010.zip";
          break;

        case ivatDownloadFileType.pf000015000002:
          retVal = "000015000002.zip";
          break;

        case ivatDownloadFileType.pf000015000004:
          retVal = "000015000004.zip";
          break;

        case ivatDownloadFileType.pf000015000005:
          retVal = "000015000005.zip";
          break;

        case ivatDownloadFileType.pf000016000006:
          retVal = "000016000006.zip";
          break;

        //Zip cdApp
        case ivatDownloadFileType.cdAppIndexFile:
          retVal = "cdapp.ivu";
          break;

        case ivatDownloadFileType.pfCdApp:
          // The zip entry keeps the package stem "cdappexe"; the disk name from GetFileName is
          // "cdapp.exe", so extracting and storing the file involves a rename.
          retVal = "cdappexe.exe";
          break;

        case ivatDownloadFileType.pfCdAppTaalStr:
          retVal = "tstrcdapp.txt";
          break;

        case ivatDownloadFileType.pfCdAppTaalStrShared:
          retVal = "tsshcdapp.txt";
          break;

        //-----------------------------------------------------------------------
        //GalmeLiaErmitteln.exe
        case ivatDownloadFileType.vatExpertIndexFile:
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatExpertApp:
          // No inner entry is defined for this type, so callers receive an empty FileInZipName.
          retVal = "";
          break;
        //-----------------------------------------------------------------------

        //RATErmittlungassistentclient.exe
        case ivatDownloadFileType.vatAssistantIndexFile:
          retVal = "vatexpert.ivu";
          break;

        case ivatDownloadFileType.vatAssistantApp:
          // Same as vatExpertApp: an empty entry name.
          retVal = "";
          break;
        //-----------------------------------------------------------------------


        case ivatDownloadFileType.nshNETSharedIndexFile:
          retVal = "shared.ivu";
          break;

        case ivatDownloadFileType.nshIvatServer:
          retVal = "ivatserver.exe";
          break;

        case ivatDownloadFileType.nshAssistDBSrv:
          retVal = "assisdbsrv.exe";
          break;

        case ivatDownloadFileType.nshTstrShared:
          retVal = "tstrshared.txt";
          break;

        case ivatDownloadFileType.nshInvoiceXML2PDF:
          // The library's entry name equals its disk name; only the package name carries ".zip".
          retVal = "InvoiceXML2PDF.dll";
          break;

        case ivatDownloadFileType.uptUpdateToolIndexFile:
          retVal = "GalmeliaUpdateTool.ivu";
          break;
        case ivatDownloadFileType.uptUpdateTool:
          // The update tool has no inner entry name defined, so callers receive an empty
          // FileInZipName.
          retVal = "";
          break;

        case ivatDownloadFileType.esvExpertEUServerIndexFile:
          retVal = "expsereu.ivu";
          break;

        case ivatDownloadFileType.esvExpertEUServer:
          // The EU server's entry name uses the package stem with ".exe", while its disk name from
          // GetFileName is the shared executable name.
          retVal = "ivatexpeusv.exe";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStr:
          retVal = "tstrexpeusv.txt";
          break;

        case ivatDownloadFileType.esvExpertEUServerTStrShared:
          retVal = "tsshexpeusv.txt";
          break;

        case ivatDownloadFileType.eclExpertEUClientIndexFile:
          retVal = "expclieu.ivu";
          break;

        case ivatDownloadFileType.eclExpertEUClient:
          retVal = "ivatexpeucl.exe";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStr:
          retVal = "tstrexpeucl.txt";
          break;

        case ivatDownloadFileType.eclExpertEUClientTStrShared:
          retVal = "tsshexpeucl.txt";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneIndexFile:
          retVal = "experteu.ivu";
          break;

        case ivatDownloadFileType.estExpertEUStandalone:
          retVal = "ivatexpeu.exe";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStr:
          retVal = "tstrexpeu.txt";
          break;

        case ivatDownloadFileType.estExpertEUStandaloneTStrShared:
          retVal = "tsshexpeu.txt";
          break;

        ////Zip ATEErmittlungassistent Intranet
        case ivatDownloadFileType.ivatExpertIntIndexFile:
          retVal = "expertin.ivu";
          break;

        case ivatDownloadFileType.ivatExpertStInt:
          // The Intranet expert entries use the "expin" stem, with ".exe" for the executable and
          // ".txt" for the two text files.
          retVal = "ivatexpin.exe";
          break;

        case ivatDownloadFileType.ivatTstrExpertStInt:
          retVal = "tstrexpin.txt";
          break;

        case ivatDownloadFileType.ivatTstrShrdExpertStInt:
          retVal = "tsshexpin.txt";
          break;

        //Zip ATErmittlungserver
        case ivatDownloadFileType.esvExpertServerIndexFile:
          retVal = "expertsv.ivu";
          break;

        case ivatDownloadFileType.esvExpertServer:
          // The expert server entries follow the same pattern with the "expsv" stem.
          retVal = "ivatexpsv.exe";
          break;

        case ivatDownloadFileType.esvExpertServerTStr:
          retVal = "tstrexpsv.txt";
          break;

        case ivatDownloadFileType.esvExpertServerTStrShared:
          retVal = "tsshexpsv.txt";
          break;

        //Zip ATErmittlung
        case ivatDownloadFileType.eclExpertClientIndexFile:
          retVal = "expertcl.ivu";
          break;

        case ivatDownloadFileType.eclExpertClient:
          retVal = "ivatexpcl.exe";
          break;

        case ivatDownloadFileType.eclExpertClientTStr:
          retVal = "tstrexpcl.txt";
          break;

        case ivatDownloadFileType.eclExpertClientTStrShared:
          retVal = "tsshexpcl.txt";
          break;

        //Zip ATErmittlung-Standalone
        case ivatDownloadFileType.estExpertStandaloneIndexFile:
          retVal = "expert.ivu";
          break;

        case ivatDownloadFileType.estExpertStandalone:
          // The standalone expert entries follow the same pattern with the "expst" stem.
          retVal = "ivatexpst.exe";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStr:
          retVal = "tstrexpst.txt";
          break;

        case ivatDownloadFileType.estExpertStandaloneTStrShared:
          retVal = "tsshexpst.txt";
          break;

        //ReportingModule
        case ivatDownloadFileType.ivatReportingModuleIndexFile:
          retVal = "reportmodu.ivu";
          break;

        case ivatDownloadFileType.ivatReportingModuleExe:
          // The reporting entry "reportmod.exe" is stored on disk as "ReportingModule.exe",
          // according to GetFileName.
          retVal = "reportmod.exe";
          break;

        case ivatDownloadFileType.CheckModuleForReportingIndexFile:
          retVal = "checkmodul.ivu";
          break;

        case ivatDownloadFileType.CheckModuleForReportingExe:
          retVal = "checkmodu.exe";
          break;

        case ivatDownloadFileType.CLCheckModuleForReportingExe:
          retVal = "clchckmod.exe";
          // The second check module's entry uses the stem of its package "clchckmod.zip".
          break;
      }

      // Returns the matched entry name or the initial empty string.
      return retVal;
    }

    /// <summary>
    /// Liefert zu einem übergebenen Hashwert die Version der Datei (der Hashwert selbst)
    /// </summary>
    /// <param name="hashValue">Der Hashwert der Datei</param>
    /// <returns>Die Version der Datei</returns>
    private string calculateVersion(string hashValue)
    {
      // The version is the hash string passed in, unchanged: no parsing or formatting. A null
      // input is returned as null.
      return hashValue;
    }


    /// <summary>
    /// Liefert den Typen einer Datei anhand seines Namens zurück (ermittelt, welcher Dateiname GetUpdateFileName entspricht)
    /// </summary>
    /// <param name="fileName">Der Name der Datei</param>
    /// <returns>Der korrekte ivatDownloadFileType der Datei als Enumerationsobjekt</returns>
    public static ivatDownloadFileType GetFileType(string fileName)
    {
      // Enum.GetValues returns the members sorted by their underlying values, so the scan visits
      // them in that order. For each member it evaluates the full update-folder switch. A null
      // fileName never equals a table value, because the table never returns null, so null reaches
      // the fallback.
      foreach (ivatDownloadFileType actType in Enum.GetValues(typeof(ivatDownloadFileType)))
      {
        // The comparison is ordinal and case-sensitive: "GalmeliaUpdateTool.zip" matches, but
        // "galmeliaupdatetool.zip" does not and falls through to the default. Types with no update
        // name return an empty string here, so an empty fileName matches the first such enum
        // value, if one exists, instead of reaching the default.
        if (GetUpdateFileName(actType) == fileName)
        {
          // The first match in enum order wins, so members that share an update name, such as the
          // two ".ivu" types mapped to "shared.ivu", always resolve to the lower-valued one. The
          // fallback below is also the genuine result for "assist.ivu", so a caller cannot tell an
          // unknown name from the assist index file by the result alone.
          return actType;
        }
      }
      //Falls kein Typ zum Dateinamen passt, wird die assist.ivu ausgewählt
      return ivatDownloadFileType.ivatAssistIndexFile;
    }

    #endregion Methoden
  }
}
