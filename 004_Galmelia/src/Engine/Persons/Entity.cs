/*
 * Holds a person's name, address, bank, contact and tax classification details and loads them from
 * an XML string. SetXml first rewrites a Supplier or Customer root and its VAT number children
 * into the Person vocabulary, in that order, because the second rewrite queries /Person paths. It
 * then parses the result and reads each field by XPath through helpers that fall back to an empty
 * string, zero or a no-country value. Each PersonVATNumber element becomes a VATNumberInfo in a
 * private list that SetXml rebuilds on every call and GetVATNumberInfo searches by country.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Galmelia.Engine.Persons.Enums;

namespace Galmelia.Engine.Persons
{
	//---------------------------------------------------------------------------
	public class Entity
	//---------------------------------------------------------------------------
	{
		//-----------------------------------------------
		#region Member variables.
		//-----------------------------------------------

		IList m_VatNumberInfos;

		#endregion

		//-----------------------------------------------
		#region Constructors and destructors.
		//-----------------------------------------------

		//-----------------------------------------------
		public Entity()
		//-----------------------------------------------
		{
			//Set default values.
			this.HomeCountry = new Country( CountryValue.laNoCountry );
			// These defaults stand until SetXml overwrites all of them; the string properties get
			// no default and read null until then.
			this.PersonType = new SpecialInfo( SpecialInfoValue.siNone );
			this.PersonDeductionType = new DeductionType( DeductionTypeValue.saFull );
			this.ChosenVATNumber = new Country( CountryValue.laNoCountry );

			// The list is untyped but must hold only VATNumberInfo objects, because
			// GetVATNumberInfo casts each element and anything else would make that lookup throw
			// InvalidCastException.
			m_VatNumberInfos = new ArrayList();
		}

		#endregion

		//-----------------------------------------------
		#region Properties.
		//-----------------------------------------------

		#region Public properties.

		//-----------------------------------------------
		public string PersonName
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string StreetAndNumber
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string Zip
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string City
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string RegisterOfCommerce
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public Country HomeCountry
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string BancAccountNumber
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string IBAN
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string BIC
		//-----------------------------------------------
		{
			get;set;
		}
		
		//-----------------------------------------------
		public string TelephoneNumber
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string FaxNumber
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public string Email
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public SpecialInfo PersonType
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public DeductionType PersonDeductionType
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------
		public Country ChosenVATNumber
		//-----------------------------------------------
		{
			get;set;
		}

		#endregion

		#region Public Custom properties

		//-----------------------------------------------
		public string ContactPerson
		//-----------------------------------------------
		{
			get;set;
		}

		//-----------------------------------------------------------------------------
		public void SetXml(string xmlString)
		//-----------------------------------------------------------------------------
		{
			//Check if parameter value is valid.
			if ( xmlString == string.Empty )
			{
				throw new ArgumentException( "xml value cannot be an empty string", "xmlString" );
			}

			//Check if a null value is passed.
			if ( xmlString == null )
			{
				// The empty check runs first, but null compares unequal to string.Empty, so a null
				// argument passes it and is rejected here with ArgumentNullException.
				throw new ArgumentNullException( "xmlString", "xml value cannot be a null string" );
			}

			//As preprocessing, make sure the root node has the correct name.
			xmlString = this.VerifyRootNodeName( xmlString );

			//As preprocessing, make sure the contained VAT number nodes have the correct name.
			xmlString = this.VerifyVATNumberNodeNames( xmlString );

			//Create new XmlDocument object.
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, the parser does not fetch external DTDs or entities that the input
			// refers to.
			xmlDocument.XmlResolver = null;
			// Malformed text has already thrown XmlException in VerifyRootNodeName, before any
			// property or the VAT list changed.
			xmlDocument.LoadXml( xmlString );

			//Extract entity value objects from XML and store in member variables.
			this.PersonName = this.ReadStringValueFromXml( xmlDocument, "/Person/Name" );
			// A missing element yields an empty string, so after SetXml none of these string
			// properties is null.
			this.StreetAndNumber = this.ReadStringValueFromXml( xmlDocument, "/Person/Address" );
			this.Zip = this.ReadStringValueFromXml( xmlDocument, "/Person/ZIP" );
			this.City = this.ReadStringValueFromXml( xmlDocument, "/Person/City" );
			this.HomeCountry = this.ReadCountryValueFromXml( xmlDocument, "/Person/Country" );
			this.RegisterOfCommerce = this.ReadStringValueFromXml( xmlDocument, "/Person/RegOfCommerce" );
			this.BancAccountNumber = this.ReadStringValueFromXml( xmlDocument, "/Person/BancAccountNumber" );
			this.IBAN = this.ReadStringValueFromXml( xmlDocument, "/Person/IBAN" );
			this.BIC = this.ReadStringValueFromXml( xmlDocument, "/Person/BIC" );
			this.TelephoneNumber = this.ReadStringValueFromXml( xmlDocument, "/Person/TelephoneNumber" );
			this.FaxNumber = this.ReadStringValueFromXml( xmlDocument, "/Person/FaxNumber" );
			this.Email = this.ReadStringValueFromXml( xmlDocument, "/Person/EmailAddress" );
			// The relative path resolves from the document node, so it reaches the same Person
			// child as the absolute paths around it.
			this.ContactPerson = this.ReadStringValueFromXml( xmlDocument, "Person/ContactPerson" );

			// A missing or non-numeric SpecialType yields 0, and the cast on the next line does no
			// range check, so any integer becomes a SpecialInfoValue even if no member has that
			// number.
			int specialTypeValue = this.ReadIntegerValueFromXml( xmlDocument, "/Person/SpecialType" );
			this.PersonType = new SpecialInfo( (SpecialInfoValue)specialTypeValue );

			// This uses the same fallback to 0 and the same unchecked cast as SpecialType.
			int deductionTypeValue = this.ReadIntegerValueFromXml( xmlDocument, "/Person/DeductionType" );
			this.PersonDeductionType = new DeductionType( (DeductionTypeValue)deductionTypeValue );

			// A missing or unparseable element gives a no-country value rather than an exception.
			this.ChosenVATNumber = this.ReadCountryValueFromXml( xmlDocument, "/Person/CountryChosenVATNumber" );

			// Clearing before the loop makes repeated SetXml calls replace the VAT list instead of
			// appending to it; with no PersonVATNumber elements the list ends empty.
			m_VatNumberInfos.Clear();

			//Extract VAT number objects from XML.
			XmlNodeList vatNodes = xmlDocument.SelectNodes( "/Person/PersonVATNumber" );
			VATNumberInfo vatNumber;
			foreach ( XmlNode vatNode in vatNodes )
			{
				vatNumber = new VATNumberInfo();
				// OuterXml passes the whole element, including its own PersonVATNumber tags, so
				// VATNumberInfo parses one self-contained fragment.
				vatNumber.SetXml( vatNode.OuterXml );

				//Add it to the list.
				m_VatNumberInfos.Add( vatNumber );
			}
		}

		//-----------------------------------------------------------------------------
		public VATNumberInfo GetVATNumberInfo( CountryValue countryValue )
		//-----------------------------------------------------------------------------
		{
			// The scan runs in document order, so when two entries share a country the first one
			// read wins; null comes back when none matches or SetXml has not run.
			for ( int i = 0; i < m_VatNumberInfos.Count; i++ )
			{
				VATNumberInfo vatNumberInfo = (VATNumberInfo)m_VatNumberInfos[i];

				if ( vatNumberInfo.Country.Value == countryValue )
				{
					return vatNumberInfo;
				}
			}

			//Not found.
			return null;
		}


		//-------------------------------------------------------------------------------
		private string ReadStringValueFromXml( XmlDocument inputDocument, string xPathQuery )
		//-------------------------------------------------------------------------------
		{
			XmlNode node = inputDocument.SelectSingleNode( xPathQuery );

			if ( node != null )
			{
				// InnerText joins the text of all descendants, so an element with child elements
				// returns their concatenated text.
				return node.InnerText;
			}
			else
			{
				return string.Empty;
			}
		}

		//-------------------------------------------------------------------------------
		private int ReadIntegerValueFromXml( XmlDocument inputDocument, string xPathQuery )
		//-------------------------------------------------------------------------------
		{
			XmlNode node = inputDocument.SelectSingleNode( xPathQuery );

			if ( node == null )
			{
				return 0;
			}
			
			try
			{
				// For example, "12" gives 12, while empty or "abc" text throws FormatException and
				// yields 0 below; a number outside the Int32 range raises OverflowException, which
				// propagates out of SetXml.
				return Convert.ToInt32( node.InnerText );
			}
			catch ( FormatException )
			{
				return 0;
			}
		}

		//-------------------------------------------------------------------------------
		private Country ReadCountryValueFromXml( XmlDocument inputDocument, string xPathQuery )
		//-------------------------------------------------------------------------------
		{
			XmlNode node = inputDocument.SelectSingleNode( xPathQuery );

			// A missing node makes node.InnerText throw NullReferenceException, and the bare catch
			// handles that and any failure in the Country constructor alike, returning a
			// no-country value.
			try
			{
				//Try to instantiate Country value object based on the contents of the node.
				return new Country( node.InnerText );
			}
			catch
			{
				//Return an empty inititalized Country value object (no country value).
				return new Country( CountryValue.laNoCountry );
			}
		}

		//-------------------------------------------------------------------------------
		private string VerifyRootNodeName( string xml )
		//-------------------------------------------------------------------------------
		{
			//Create new XmlDocument object.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			// This parse only inspects the root name; the rewrite itself works on the raw string.
			xmlDocument.LoadXml( xml );

			// A relative path from the document node matches only the root element, so a Supplier
			// element nested deeper does not trigger the rename.
			if ( xmlDocument.SelectSingleNode( "Supplier" ) != null )
			{
				// Plain text replacement matches only tags written exactly like this:
				// <Supplier><Name>A</Name></Supplier> becomes <Person><Name>A</Name></Person>, but
				// <Supplier id="1"> stays as it is, and the /Person queries in SetXml then find
				// nothing.
				xml = xml.Replace( "<Supplier>", "<Person>" );
				xml = xml.Replace( "</Supplier>", "</Person>" );
			}

			// This test reads the parse made before any rewrite, so the Supplier replacement above
			// does not affect it.
			if ( xmlDocument.SelectSingleNode( "Customer" ) != null )
			{
				xml = xml.Replace( "<Customer>", "<Person>" );
				xml = xml.Replace( "</Customer>", "</Person>" );
			}

			return xml;
		}

		//-------------------------------------------------------------------------------
		private string VerifyVATNumberNodeNames( string xml )
		//-------------------------------------------------------------------------------
		{
			//Create new XmlDocument object.
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			// Reparsing the string after VerifyRootNodeName has run lets the /Person paths below
			// match input whose root was Supplier or Customer.
			xmlDocument.LoadXml( xml );

			if ( xmlDocument.SelectSingleNode( "/Person/VATNumberSupplier" ) != null )
			{
				// Replacing the tag prefix without the closing bracket keeps any attributes, but
				// it also renames every element whose name begins with VATNumberSupplier.
				xml = xml.Replace( "<VATNumberSupplier", "<PersonVATNumber" );
				xml = xml.Replace( "</VATNumberSupplier", "</PersonVATNumber" );
			}
			else if ( xmlDocument.SelectSingleNode( "/Person/VATNumberCustomer" ) != null )
			{
				// Because of the else, a document with both VATNumberSupplier and
				// VATNumberCustomer children gets only the supplier ones renamed, so SetXml does
				// not read the customer ones as VAT numbers.
				xml = xml.Replace( "<VATNumberCustomer", "<PersonVATNumber" );
				xml = xml.Replace( "</VATNumberCustomer", "</PersonVATNumber" );
			}

			return xml;
		}

		#endregion		

		#endregion
	}
}
