using System;

namespace Galmelia.Core.BaseClasses
{
    /// <summary>
    /// NumberOwnerData instances are used by the VATNumberCheckResult to return detailed information about approved VAT numbers.
    /// </summary>
    public class NumberOwnerData
    {
        #region Member variables
            /// <summary>
            /// Left at the enum default value unless it is given or set later.
            /// </summary>
            private VATNumberDetailsCheckResultType m_DetailsResult;

            /// <summary>
            /// The string fields start empty rather than null. The constructors below can still
            /// store null.
            /// </summary>
            private string m_Name = string.Empty;

            private string m_Street = string.Empty;

            private string m_Number = string.Empty;

            private string m_Zip = string.Empty;

            private string m_City = string.Empty;
        #endregion
        /// <summary>
        /// Default parameterless constructor.
        /// </summary>
        public NumberOwnerData()
        {
        }

        /// <summary>
        /// Constructor that initializes all of the instance's properties.
        /// </summary>
        /// <param name="aName"></param>
        /// <param name="aStreet"></param>
        /// <param name="aNumber"></param>
        /// <param name="aZip"></param>
        /// <param name="aCity"></param>
        public NumberOwnerData(string aName, string aStreet, string aNumber, string aZip, string aCity)
        {
            m_Name = aName;
            m_Street = aStreet;
            m_Number = aNumber;
            m_Zip = aZip;
            m_City = aCity;
        }

        /// <summary>
        /// Constructor that initializes all of the instance's properties.
        /// </summary>
        /// <param name="aName"></param>
        /// <param name="aStreet"></param>
        /// <param name="aNumber"></param>
        /// <param name="aZip"></param>
        /// <param name="aCity"></param>
        /// <param name="aDetailsResult"></param>
        public NumberOwnerData(string aName, string aStreet, string aNumber, string aZip, string aCity, VATNumberDetailsCheckResultType aDetailsResult)
        {
            m_Name = aName;
            m_Street = aStreet;
            m_Number = aNumber;
            m_Zip = aZip;
            m_City = aCity;
            m_DetailsResult = aDetailsResult;
        }



        /// <summary>
        /// Name - maximum length: 50
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }

            set
            {
                this.m_Name = value;
            }
        }

        /// <summary>
        /// Street - maximum length: 50
        /// </summary>
        public string Street
        {
            get
            {
                return m_Street;
            }

            set
            {
                this.m_Street = value;
            }
        }

        /// <summary>
        /// Number string like "Bus 62" - maximum length: 50
        /// </summary>
        public string Number
        {
            get
            {
                return m_Number;
            }

            set
            {
                this.m_Number = value;
            }
        }

        /// <summary>
        /// Zip string like "9042"
        /// </summary>
        public string Zip
        {
            get
            {
                return m_Zip;
            }

            set
            {
                this.m_Zip = value;
            }
        }

        /// <summary>
        /// City - maximum length: 50
        /// </summary>
        public string City
        {
            get
            {
                return m_City;
            }

            set
            {
                this.m_City = value;
            }
        }

        /// <summary>
        /// One of VATNumberDetailsCheckResultType possible values (an instance of VATNumberDetailsCheckResultType enumeration)
        /// </summary>
        public VATNumberDetailsCheckResultType DetailsResult
        {
            get
            {
                return m_DetailsResult;
            }

            set
            {
                this.m_DetailsResult = value;
            }
        }

        /// <summary>
        /// Indicates if there are any Address fields set for this NumberOwnerData object.
        /// </summary>
        internal bool Has_Address_Details()
        {
            if (!(string.IsNullOrEmpty(m_Street) )
                || !(string.IsNullOrEmpty(m_Number))
                || !(string.IsNullOrEmpty(m_Zip))
                || !(string.IsNullOrEmpty(m_City)))
                return true;
            return false;
        }

        /// <summary>
        /// Indicates if there is a Name field set for this NumberOwnerData object.
        /// </summary>
        internal bool Has_Name_Details()
        {
            if (!(string.IsNullOrEmpty(m_Name)))
                return true;
            return false;
        }

    }

    /// <summary>
    /// Results from a VAT Number check operation.
    /// </summary>
    public class VATNumberCheckResult
    {

        /// <summary>
        /// One of VATNumberCheckResultType possible values (an instance of VATNumberCheckResultType enumeration)
        /// </summary>
        public VATNumberCheckResultType Result { get; set; }


        /// <summary>
        /// Reference to VIES check request (long string, not an Integer)
        /// </summary>
        public string RequestIdentifier { get; set; }

        /// <summary>
        /// An instance of NumberOwnerData
        /// </summary>
        public NumberOwnerData OwnerData { get; set; }

        /// <summary>
        /// Error Message returned by the VIES service given the specified VAT number. This will only be present if the Result property is either equal to VATNumberCheckResultType.rejected or VATNumberCheckResultType.globalSystemError.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// DateTime when the check was carried out (queried VIES member service)
        /// </summary>
        public System.DateTime ViesCheckDateTime { get; set; }

        private void InitProperties()
        {
            Result = VATNumberCheckResultType.checkError;
            RequestIdentifier = string.Empty;
            OwnerData = null;
            ErrorMessage = string.Empty;
            // Uses OLE date zero as the "no check date" marker. The XML converter leaves the date
            // out when it sees this value.
            ViesCheckDateTime = DateTime.FromOADate(0);
        }

        public VATNumberCheckResult(VATNumberCheckResultType aResult)
        {
            InitProperties();
            Result = aResult;
        }

        public VATNumberCheckResult(VATNumberCheckResultType aResult, string error)
        {
            InitProperties();
            Result = aResult;
            ErrorMessage = error;
        }

        public VATNumberCheckResult(VATNumberCheckResultType aResult, System.DateTime viesCheckDate, NumberOwnerData ownerData, string error)
        {
            InitProperties();
            Result = aResult;
            ViesCheckDateTime = viesCheckDate;
            OwnerData = ownerData;
            ErrorMessage = error;
        }

        public VATNumberCheckResult(VATNumberCheckResultType aResult, System.DateTime viesCheckDate, NumberOwnerData ownerData,
                                    string error, string requestIdentifier)
        {
            InitProperties();
            Result = aResult;
            ViesCheckDateTime = viesCheckDate;
            OwnerData = ownerData;
            ErrorMessage = error;
            RequestIdentifier = requestIdentifier;
        }

        /// <summary>
        /// Constructor that initializes the VATNumberCheckResult instance from the XML the server returns when executing requests.
        /// </summary>
        /// <param name="xml"></param>
        public VATNumberCheckResult(string xml)
        {
            // The XML constructor defaults to rejected, and OwnerData is never null here, unlike
            // InitProperties, which uses checkError and null.
            Result = VATNumberCheckResultType.rejected;
            OwnerData = new NumberOwnerData();
            ErrorMessage = string.Empty;
            ViesCheckDateTime = DateTime.FromOADate(0);
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // External entities and DTD references are not resolved while loading.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(xml);
                short intValue;
                System.Xml.XmlNode node = doc.SelectSingleNode("./OnlineVATCheckResults/ResultCode");
                if (node != null)
                {
                    // The code is parsed as a 16-bit integer and cast without range checking, so
                    // unknown codes become undefined enum values.
                    intValue = Convert.ToInt16(node.InnerText.Trim());
                    Result = (VATNumberCheckResultType)intValue;
                }

                node = doc.SelectSingleNode("./OnlineVATCheckResults/ViesCheckDateTime");
                if (node != null)
                {
                    // The date format must match the converter exactly, e.g. "2020-01-31
                    // 13:05:00". Any other format throws.
                    ViesCheckDateTime = DateTime.ParseExact(node.InnerText.Trim(), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }

                node = doc.SelectSingleNode("./OnlineVATCheckResults/AdditionalInformation");
                if (node != null)
                {
                    System.Xml.XmlNode innerNode = node.SelectSingleNode("Name");
                    if (innerNode != null)
                    {
                        OwnerData.Name = innerNode.InnerText.Trim();
                    }
                    innerNode = node.SelectSingleNode("Street");
                    if (innerNode != null)
                        OwnerData.Street = innerNode.InnerText.Trim();
                    innerNode = node.SelectSingleNode("Number");
                    if (innerNode != null)
                        OwnerData.Number = innerNode.InnerText.Trim();
                    innerNode = node.SelectSingleNode("Zip");
                    if (innerNode != null)
                        OwnerData.Zip = innerNode.InnerText.Trim();
                    innerNode = node.SelectSingleNode("City");
                    if (innerNode != null)
                        OwnerData.City = innerNode.InnerText.Trim();
                    innerNode = node.SelectSingleNode("ResultDetailsCode");
                    if (innerNode != null)
                    {
                        intValue = Convert.ToInt16(innerNode.InnerText.Trim());
                        OwnerData.DetailsResult = (VATNumberDetailsCheckResultType)intValue;
                    }
                }

                node = doc.SelectSingleNode("./OnlineVATCheckResults/ErrorMessage");
                if (node != null)
                {
                    ErrorMessage = node.InnerText.Trim();
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

    }

}
