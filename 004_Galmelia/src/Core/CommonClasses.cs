/*
 * Holds a serialisable list of exchange rates that can render itself as an XML string. It also
 * holds the comparison that grades how well a VAT number's own name and address agree with the
 * owner data returned by a check. The grading goes through AdvancedStringCompare, so every match
 * there is fuzzy.
 */
using System;
using System.IO; 
using System.Text; 
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Galmelia.Common;
using Galmelia.Core.BaseClasses;
using Galmelia.Core.Interfaces;

namespace Galmelia.Core
{
	[XmlRoot("ExchangeRateList")]
	public class ExchangeRateList : IAsXML
	{
		/// <summary>
		/// Kept out of the XML, so it is empty after deserialising.
		/// </summary>
		[XmlIgnore]
		public string listName { get; set; }

        /// <summary>
        /// Each rate is written as an "item" element inside a "list" element named after the field.
        /// </summary>
        [XmlArrayItem(ElementName = "item", Type = typeof (ExchangeRate))]
        public List<ExchangeRate> list;

        [XmlAttribute("dateStamp")]    
        public float dateStamp { get; set; }

        public ExchangeRateList()
        {
            list = new List<ExchangeRate>();
        }

        public string ToXMLString(bool indent = false, bool omitXmlDeclaration = false, bool includeDefaultNamespaces = false)
        {
            var ser = new XmlSerializer(GetType());
            var ns = new XmlSerializerNamespaces();
            if (!includeDefaultNamespaces)
            {
                // Mapping the empty prefix to an empty namespace stops the serializer from writing
                // the xsi and xsd declarations on the root.
                ns.Add("", "");
            }
            // A TextWriter target ignores this Encoding setting; the declaration names the
            // StringWriter's own UTF-16 encoding.
            var settings = new XmlWriterSettings
            {
                Encoding = new UnicodeEncoding(false, false),
                Indent = indent,
                OmitXmlDeclaration = omitXmlDeclaration
            };
            using (var textWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    ser.Serialize(xmlWriter, this, ns);
                    // Read before the writer is disposed; Serialize flushes the XmlWriter when it
                    // finishes, so the text is complete.
                    return textWriter.ToString();
                }
            }
        }

    }
}

namespace Galmelia.Core
{
    internal sealed class CompareVATNumberInputAndResult
	{
		/// <summary>
		/// Starts at detailsNone and moves on only when both sides have name details. A name match
		/// gives detailsApproved and a mismatch gives detailsName. When the name matches and both
		/// sides have address details, a failed street-and-number or zip-and-city match lowers the
		/// result to detailsAddress.
		/// </summary>
		public static VATNumberDetailsCheckResultType Compare_VATNumber_Input_And_Result(VATNumber myVATNr, VATNumberCheckResult aVATNrResult)
		{
			VATNumberDetailsCheckResultType vATNumberDetailsCheckResultType = VATNumberDetailsCheckResultType.detailsNone;
			if (myVATNr.HasNameDetails() && aVATNrResult.OwnerData.Has_Name_Details())
			{
				vATNumberDetailsCheckResultType = VATNumberDetailsCheckResultType.detailsName;
				AdvancedStringCompare advancedStringCompare = new AdvancedStringCompare();
				bool flag = AdvancedStringCompare.Compare_Strings_Advanced(myVATNr.VATNrNameRepresentative, aVATNrResult.OwnerData.Name);
				if (flag)
				{
					vATNumberDetailsCheckResultType = VATNumberDetailsCheckResultType.detailsApproved;
				}
				if (flag && myVATNr.HasAddressDetails() && aVATNrResult.OwnerData.Has_Address_Details())
				{
					// The comparison is one-way: the entered value supplies the characters and the
					// threshold, and the returned street and number are searched for them.
					flag = AdvancedStringCompare.Compare_Strings_Advanced(myVATNr.VATNrAddressRepresentative, aVATNrResult.OwnerData.Street + " " + aVATNrResult.OwnerData.Number);
					if (flag)
					{
						// The joining spaces are stripped by CleanString, so only the letters and
						// digits of zip and city take part.
						flag = AdvancedStringCompare.Compare_Strings_Advanced(myVATNr.VATNrZipRepresentative + " " + myVATNr.VATNrCityRepresentative, aVATNrResult.OwnerData.Zip + " " + aVATNrResult.OwnerData.City);
					}
					if (!flag)
					{
						vATNumberDetailsCheckResultType = VATNumberDetailsCheckResultType.detailsAddress;
					}
				}
			}
			return vATNumberDetailsCheckResultType;
		}
    }
}
