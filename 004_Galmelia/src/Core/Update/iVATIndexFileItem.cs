/*
 * Holds one parsed line of the update index file: the update file name, its version text and
 * whether the file is zipped. iVATIndexFile creates these items and looks them up by comparing
 * UpdateFileName case-insensitively.
 */
using Galmelia.Core.Update.Enums;

namespace Galmelia.Core.Update
{
    public class iVATIndexFileItem
    {
        #region Private Member variables
            private string fUpdateFileName;
			private string fFileVersion;
            /// <summary>
            /// ctZipped when the index line said TransferZippedFile, otherwise ctNone.
            /// </summary>
            private fileCompressionType fCompressionType;
        #endregion

        #region Constructors & Destructors
            public iVATIndexFileItem(string updateFileName, string aFileVersion, fileCompressionType aFileCompressionType)
            {
                fUpdateFileName = updateFileName;
                fFileVersion = aFileVersion;
                fCompressionType = aFileCompressionType;

            }
        #endregion

        #region Public Properties
	        public string UpdateFileName
	        {
		        get { return fUpdateFileName; }
                set { fUpdateFileName = value; }
            }

            public string fileVersion
            {
		        get { return fFileVersion; }
                set { fFileVersion = value; }
            }

	        public fileCompressionType CompressionType
	        {
		        get { return fCompressionType; }
                set { fCompressionType = value; }
            }
        #endregion
    }
}
