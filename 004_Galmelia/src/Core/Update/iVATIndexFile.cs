using System.Collections;
using System.Collections.Generic;
using System.IO;
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    /// <summary>
    /// Holds the parsed lines of an update index file. Each line is kept as one item in insertion
    /// order.
    /// </summary>
    public class iVATIndexFile : BaseClasses.iVATDownloadFileDefault, Interfaces.IiVATDownloadFile
    {
        #region Private Member variables
            private ArrayList indexFileItems = new ArrayList();
        #endregion
        #region Constructors & Destructors
            public iVATIndexFile(ivatDownloadFileType aFileType) : base(aFileType)
            {
               
            }
        #endregion
        #region Public Methods
            /// <summary>
            /// Reads the stream from the start, whatever its current position. The reader closes
            /// the stream when it is disposed, so the stream cannot be reused after this call.
            /// </summary>
            public void addData(MemoryStream data)
            {
                data.Position = 0;
                using (StreamReader lSr = new StreamReader(data))
                {
                    // Peek returns -1 at the end of the stream, which ends the loop.
                    while (lSr.Peek() >= 0)
                    {
                        string lCurrentLine = lSr.ReadLine();
                        if (lCurrentLine != null)
                        {
                            //Formaat: 
                            //InstallationPack (10)	Filegroup (61)	FileVersion (30) CommpressionType (10) UpdateFileName (256)
                            //Uitleg:
                            //EasyOffic	Portal	1.1.01.04	TransferZippedFile	aplxportal.dll.zip
                            //InstallationPack: Een installatiepak bestaat uit 1 of meerdere Filegroups
                            //Filegroup: Deze wordt gebruikt om te bepalen of het pad op de server voorkomt (dit om overbodige connecties met de server te voorkomen)
                            //FileVersion: Deze wordt gebruikt voor een eerste true/false vergelijking bij de shared dlls
                            //CommpressionType: Er wordt bepaald of het bestand momenteel gepakt is (door de aanwezigheid van een .zip extensie) of niet
                            
                            lCurrentLine = lCurrentLine.Remove(0, lCurrentLine.IndexOf("\t") + 1); // Remove InstallationPack property
                            // Each line must be tab-separated. If the tab is missing, IndexOf
                            // returns -1 and Substring throws for the whole call.
                            string lFileGroup = lCurrentLine.Substring(0, lCurrentLine.IndexOf("\t"));
                            lCurrentLine = lCurrentLine.Remove(0, lCurrentLine.IndexOf("\t") + 1); // Remove Filegroup  property
                            string lFileVersion = lCurrentLine.Substring(0, lCurrentLine.IndexOf("\t"));
                            lCurrentLine = lCurrentLine.Remove(0, lCurrentLine.IndexOf("\t") + 1); // Remove FileVersion property
                            fileCompressionType lFileCompressionType = fileCompressionType.ctNone;
                            string lCompressionType = lCurrentLine.Substring(0, lCurrentLine.IndexOf("\t"));
                            // The comparison ignores case. Any other value, including an empty
                            // column, leaves the item as ctNone.
                            if (lCompressionType.ToUpper() == "TRANSFERZIPPEDFILE")
                            {
                                lFileCompressionType = fileCompressionType.ctZipped;
                            }
                            lCurrentLine = lCurrentLine.Remove(0, lCurrentLine.IndexOf("\t") + 1); // Remove CommpressionType property
                            // Everything after the fourth tab is taken as the file name, including
                            // any further tabs.
                            string lUpdateFileName = lCurrentLine;
                            indexFileItems.Add(new iVATIndexFileItem(lUpdateFileName, lFileVersion, lFileCompressionType));
                        }
                    }
                }
            }
            /// <summary>
            /// Returns the version of the updateFile (if no version is found, an empty string is returned)
            /// </summary>
            /// <param name="aFileType"></param>
            /// <returns></returns>
            public string fileVersion(ivatDownloadFileType aFileType)
            {
                string lVersion = "";

                // A temporary file object is created only to get the update file name for the
                // type.
                iVATFile lFile = new iVATFile(aFileType);
                for (int i = 0; i < indexFileItems.Count; i++)
                {
                    iVATIndexFileItem lIVATIndexFileItem = (iVATIndexFileItem)indexFileItems[i];
                    // The first match wins, comparing names without regard to case. Duplicate
                    // names later in the list are ignored.
                    if (string.Compare(lIVATIndexFileItem.UpdateFileName, lFile.UpdateFileName, true) == 0)
                    {
                        return lIVATIndexFileItem.fileVersion;
                    }
                }
                return lVersion;
            }
            /// <summary>
            /// Returns the compressiontype of the updateFile (if no compressiontype is found, ctNone is returned)
            /// </summary>
            /// <param name="aFileType"></param>
            /// <returns></returns>
            public fileCompressionType CompressionType(ivatDownloadFileType aFileType)
            {
                // Uses the same first-match, case-insensitive lookup as fileVersion, with ctNone
                // as the fallback.
                iVATFile lFile = new iVATFile(aFileType);
                for (int i = 0; i < indexFileItems.Count; i++)
                {
                    iVATIndexFileItem lIVATIndexFileItem = (iVATIndexFileItem)indexFileItems[i];
                    if (string.Compare(lIVATIndexFileItem.UpdateFileName, lFile.UpdateFileName, true) == 0)
                    {
                        return lIVATIndexFileItem.CompressionType;
                    }
                }
                return fileCompressionType.ctNone;
            }
        #endregion
    }
}
