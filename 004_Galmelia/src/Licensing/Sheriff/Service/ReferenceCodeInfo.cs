/*
 * Holds one licence reference-code row as plain get/set properties, with no validation or
 * conversion. SheriffDataModule fills every property from a column read by name.
 */
using System;

namespace Galmelia.Licensing.Sheriff.Service
{
    public class ReferenceCodeInfo
    {
        #region Properties

        /// <summary>
        /// Filled from the "ID" column.
        /// </summary>
        public int ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public string ClientName
        {
            get { return m_ClientName; }
            set { m_ClientName = value; }
        }

        public string ClientProgram
        {
            get { return m_ClientProgram; }
            set { m_ClientProgram = value; }
        }

        /// <summary>
        /// Filled from the "Client Product ID" column.
        /// </summary>
        public string ProductID
        {
            get { return m_ProductID;}
            set {m_ProductID = value; }
        }

        /// <summary>
        /// Filled from "Client Reference Code", the column GetReferenceCode matches exactly and
        /// GetReferenceCodes matches by prefix.
        /// </summary>
        public string ReferenceCode
        {
            get { return m_ReferenceCode; }
            set { m_ReferenceCode = value; }
        }

        public string ClientLicenceKey
        {
            get { return m_ClientLicenceKey; }
            set { m_ClientLicenceKey = value; }
        }

        /// <summary>
        /// Kept as the text read from the row, and nothing here parses it. DateTerminated and
        /// DateModified are handled the same way.
        /// </summary>
        public String DateStarted
        {
            get { return m_DateStarted; }
            set { m_DateStarted = value; }
        }

        public int CodeTerminated
        {
            get { return m_CodeTerminated; }
            set { m_CodeTerminated = value; }
        }

        public String DateTerminated
        {
            get { return m_DateTerminated; }
            set { m_DateTerminated = value; }
        }

        public int UsersLimit
        {
            get { return m_UsersLimit ; }
            set { m_UsersLimit = value; }
        }
 
        public int AccessLimit
        {
            get { return m_AccessLimit; }
            set { m_AccessLimit = value; }
        }

        /// <summary>
        /// The only property filled through DataReaderUtils instead of a typed getter.
        /// </summary>
        public string ExtraKey
        {
            get { return m_ExtraKey; }
            set { m_ExtraKey = value; }
        }

        public int Origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public String DateModified
        {
            get { return m_DateModified; }
            set { m_DateModified = value; }
        }

        public int AdminUser
        {
            get { return m_AdminUser; }
            set { m_AdminUser = value; }
        }
                       
        
        #endregion
 
        #region Private member variables

        /// <summary>
        /// Backing fields keep their defaults, 0 or null, until a setter runs.
        /// </summary>
        private int m_ID;
        private string m_ClientName;
        private string m_ClientProgram;
        private string m_ProductID;
        private string m_ReferenceCode;
        private string m_ClientLicenceKey;
        private String m_DateStarted;
        private int m_CodeTerminated;
        private String m_DateTerminated;
        private int m_UsersLimit;
        private int m_AccessLimit;
        private string m_ExtraKey;
        private int m_Origin;
        private String m_DateModified;
        private int m_AdminUser;

        #endregion
    }
}
