using System;
using System.Xml;
using System.Windows.Forms;
using Galmelia.Core;
using Galmelia.Core.Enums;

namespace Galmelia.Engine.Persons
{	
	/// <summary>
	/// Holds the VAT number and address details of a customer or supplier, loaded from XML.
	/// </summary>
	public class VATNumberInfo
	{
		private bool m_CountryUsed;
		private Core.Country m_Country;
		private Core.VATNumber m_VATNumber;
		private Core.VATNumberType m_VATNumberType;
		private string m_Name;
		private string m_Address1;
		private string m_Address2;
        private string m_Address3;
		private string m_TaxNumber;
		private bool m_FiscalUnity;
		
		/// <summary>
		/// Country is left null here; IsEqual and Assign need it set first.
		/// </summary>
		public VATNumberInfo()
		{
			m_VATNumberType = new VATNumberType(VATNumberTypeValue.btNone);
            m_VATNumber = new VATNumber(new Country(CountryValue.laNoCountry), string.Empty);
		}
		
		#region Properties
		
		public bool CountryUsed
		{
			get{return m_CountryUsed;}
			set{m_CountryUsed = value;}
		}
		
		public Country Country
		{
			get{return m_Country;}
			set{m_Country = value;}
		}
		
		public VATNumber VATRegistrationNumber
		{
			get{return m_VATNumber;}
			set{m_VATNumber = value;}
		}
				
		public VATNumberType VATNumberType
		{
			get{return m_VATNumberType;}
			set{m_VATNumberType = value;}	
		}
		
		public string Name
		{
			get{return m_Name;}
			set{m_Name = value;}
		}
		
		public string Address1
		{
			get{return m_Address1;}
			set{m_Address1 = value;}
		}

		public string Address2
		{
			get{return m_Address2;}
			set{m_Address2 = value;}
		}
		
        public string Address3
        {
            get { return m_Address3; }
            set { m_Address3 = value; }
        }
		
		public string TaxNumber
		{
			get{return m_TaxNumber;}
			set{m_TaxNumber = value;}
		}
		
		public bool FiscalUnity
		{
			get{return m_FiscalUnity;}
			set{m_FiscalUnity = value;}
		}
		
		#endregion
		
		//
		//Methods
		//
		public Boolean IsEqual(VATNumberInfo aVATNumberInfo)
        {
			//check if the property is the same
			if (this.CountryUsed != aVATNumberInfo.CountryUsed) 
				return false;
			
			if (this.Country.Value != aVATNumberInfo.Country.Value)
				return false;
			
			// Delegates the VAT number comparison to VATNumber.IsEqual instead of using reference
			// equality.
			if (!this.VATRegistrationNumber.IsEqual(aVATNumberInfo.VATRegistrationNumber)) 
				return false;
			
			if (this.VATNumberType.Value() != aVATNumberInfo.VATNumberType.Value()) 
				return false;
			
			if (this.Name != aVATNumberInfo.Name) 
				return false;
			
			if (this.Address1 != aVATNumberInfo.Address1) 
				return false;
			
			if (this.Address2 != aVATNumberInfo.Address2) 
				return false;
			
			if (this.Address3 != aVATNumberInfo.Address3) 
				return false;
			
			if (this.TaxNumber != aVATNumberInfo.TaxNumber) 
				return false;
			
			if (this.FiscalUnity != aVATNumberInfo.FiscalUnity) 
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Assign the data of an object
		/// </summary>
		/// <param name="aVATNumberInfo">The class to copy</param>
		public void Assign(VATNumberInfo aVATNumberInfo)
		{
			//Assign the string values
			this.m_CountryUsed = aVATNumberInfo.CountryUsed;
            // A new Country is created before Assign, so this object never shares the source's
            // Country instance.
            this.m_Country = new Country(CountryValue.laNoCountry);
			this.m_Country.Assign(aVATNumberInfo.Country);
			// The VAT number and type are copied into the existing objects, which the constructor
			// guarantees.
			this.m_VATNumber.Assign(aVATNumberInfo.VATRegistrationNumber);
			this.m_VATNumberType.Assign(aVATNumberInfo.VATNumberType);
			this.m_Name = aVATNumberInfo.Name;
			this.m_Address1 = aVATNumberInfo.Address1;
			this.m_Address2 = aVATNumberInfo.Address2;
            this.m_Address3 = aVATNumberInfo.Address3;
			this.m_TaxNumber = aVATNumberInfo.TaxNumber;
			this.m_FiscalUnity = aVATNumberInfo.FiscalUnity;
        }
		
		/// <summary>
		/// Set the data
		/// </summary>
		public void SetXml(string xml)
		{
			// Null passes this check and fails later in LoadXml.
			if(xml == string.Empty) throw new ArgumentException("xml value cannot be an empty string", "xml");
			
			//First, check the name of the XML node to make sure that the parser can handle this xml
			xml = this.VerifyRootNodeName(xml);

            // <?xml version="1.0" encoding="UTF-8"?>
            //  <VATNumberCustomer Country="..">
            //    <VATNumber>...</VATNumber>
            //    <VATNumberType>...</VATNumberType>
            //    <Name>...</Name>
            //    <Address1>...</Address1>
            //    <Address2>...</Address2>
            //    <TaxNumber />
            //  </VATNumberCustomer>

			XmlDocument doc = new XmlDocument();
			// No resolver, so external entities and DTDs are never fetched while parsing.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			
			//Read country into the document
			XmlAttribute countryAttribute = (XmlAttribute)doc.SelectSingleNode("/PersonVATNumber").Attributes["Country"];
			
			//Read Country from document
			try
			{
				// A missing attribute or unknown country code throws and falls back to
				// laNoCountry.
				m_Country = new Country(countryAttribute.InnerText); 
			}
			catch
			{
				m_Country = new Country(CountryValue.laNoCountry);
			}
			
			XmlNode aNode = doc.SelectSingleNode("/PersonVATNumber/VATNumber");
			
			//Read VAT number into the document
			try
			{
				// An absent node or unparseable number falls back to an empty number with no
				// country.
				m_VATNumber = new VATNumber(aNode.InnerText);
			}
			catch
			{
                m_VATNumber = new VATNumber(new Country(CountryValue.laNoCountry), string.Empty);
			}
			
			//Read VAT number type into the document			
            aNode = doc.SelectSingleNode("/PersonVATNumber/VATNumberType");
            // A missing or non-numeric type gives 0, which is cast to the enum without checking it
            // is defined.
            int vatType = ReadIntegerValueFromXml(doc, "/PersonVATNumber/VATNumberType");
            m_VATNumberType = new VATNumberType((VATNumberTypeValue)vatType);
			
			//Read Name into the document
            m_Name = ReadStringValueFromXml(doc, "/PersonVATNumber/Name");
			
			//Read Address1 into the document
			m_Address1 = ReadStringValueFromXml(doc, "/PersonVATNumber/Address1");
			
			//Read Address2 into the document
			m_Address2 = ReadStringValueFromXml(doc, "/PersonVATNumber/Address2");
			
			//Read Address3 into the document
            m_Address3 = ReadStringValueFromXml(doc, "/PersonVATNumber/Address3");
			
			//Read TaxNumber into the document
			m_TaxNumber = ReadStringValueFromXml(doc, "/PersonVATNumber/TaxNumber");
		}

        /// <summary>
        /// tries to read a string value from an xml dom for the specified xml node path
        /// </summary>
        /// <param name="inputDocument">XmlDocument: the document to be parsed</param>
        /// <param name="xPathQuery">XPath query to the element in the xml</param>
        /// <returns>string value of the xml node</returns>
        private string ReadStringValueFromXml(XmlDocument inputDocument, string xPathQuery)
        {
            XmlNode aNode = inputDocument.SelectSingleNode(xPathQuery);
            // A missing node reads as an empty string, so absent and empty elements look the same.
            return (aNode != null) ? aNode.InnerText : string.Empty;
        }

        /// <summary>
        /// tries to read an integer value from an xml dom for the specified xml node path
        /// </summary>
        /// <param name="inputDocument">XmlDocument: the document to be parsed</param>
        /// <param name="xPathQuery">XPath query to the element in the xml</param>
        /// <returns>the integer value of the xml node</returns>
        private int ReadIntegerValueFromXml(XmlDocument inputDocument, string xPathQuery)
        {
            XmlNode aNode = inputDocument.SelectSingleNode(xPathQuery);
            if (aNode == null)
                return 0;

            try
            {
                // An OverflowException for values outside the int range is not caught.
                return Convert.ToInt32(aNode.InnerText);
            }
            catch (FormatException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Renames the root by plain text replacement, so the same text inside element content is
        /// renamed too.
        /// </summary>
        private string VerifyRootNodeName(string xml)
        {
            // If a particular xml document has multiple possible root node names,
            // the logic for resolving more than one possible used root node must
            // be added here
            
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);

            // An unqualified name here matches only the root element.
            if (document.SelectSingleNode("VATNumberCustomer") != null)
            {
                xml = xml.Replace("<VATNumberCustomer", "<PersonVATNumber");
                xml = xml.Replace("</VATNumberCustomer", "</PersonVATNumber");
            }
            else if (document.SelectSingleNode("VATNumberSupplier") != null)
            {
                xml = xml.Replace("<VATNumberSupplier", "<PersonVATNumber");
                xml = xml.Replace("</VATNumberSupplier", "</PersonVATNumber");
            }

            return xml;
        }
	}
}
