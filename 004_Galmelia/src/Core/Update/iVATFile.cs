/*
 * Describes one downloadable update file. The base class supplies the file type and the file name,
 * and this class adds two derived values. One is whether the file is extracted under the zip's
 * name, which is chosen from the file type. The other is the name of the backup copy.
 */
using System;
using System.IO;
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    public class iVATFile : BaseClasses.iVATDownloadFileDefault, Interfaces.IiVATDownloadFile
    {
        
        #region Private member variables
            private bool fExtractWithZipName = true;// default true
        #endregion

        #region Constructors & Destructors
            public iVATFile(ivatDownloadFileType aFileType) : base(aFileType)
            {
                // The base constructor has already stored FileType by this point, so the switch
                // sees the right type.
                SetExtractWithZipName();
            }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gives the opportunity to read from the 'fExtractWithZipName' property
        /// </summary>
        /// <returns>boolean</returns>
        public bool ExtractWithZipName
	        {
	            get { return fExtractWithZipName; }
	        }

        /// <summary>
        /// Get the name  of the file e.g. FileName contains => 'aplxportal.dll' and BackupFileName contains => 'aplxportal_prev.dll'
        /// </summary>
        /// <returns>string</returns>
        public string BackupFileName
            {
                get 
                {
                    // For "aplxportal.dll" the extension is ".dll", and IndexOf finds it at
                    // position 10. Removing 4 characters there leaves "aplxportal", which gives
                    // "aplxportal_prev.dll". With no extension, lExt is "" and the result is
                    // FileName followed by "_prev".
                    string lExt = Path.GetExtension(FileName);
                    return FileName.Remove(FileName.IndexOf(lExt), lExt.Length)+ "_prev" + lExt;
                }
	        }
        #endregion
        #region Private Methods
           private void SetExtractWithZipName()
           {
               // Three file types are extracted without the zip name. Every other type keeps the
               // default of true.
               switch (FileType)
               {
                   case ivatDownloadFileType.nshTstrShared:
                       fExtractWithZipName = false;
                       break;
                   case ivatDownloadFileType.nshIvatServer:
                       fExtractWithZipName = false;
                       break;
                   case ivatDownloadFileType.nshAssistDBSrv:
                       fExtractWithZipName = false;
                       break;
                   default:
                       fExtractWithZipName = true;
                       break;
               }
           }
        #endregion
    }
}
