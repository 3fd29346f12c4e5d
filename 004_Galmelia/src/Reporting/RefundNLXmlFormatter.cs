/*
 * Builds the XML a form parser expects for a refund declaration, driven by the box definitions in
 * a form configuration file. Write loads that file on every call and goes through its FormBox
 * entries in two ways. A plain box gets its value from the reporter or refund, from the refund's
 * user boxes, or from a fixed text, and is written at its XPath straight away. A box inside a line
 * is only collected as a RefundLineBox. A second pass then adds one line element per refund line
 * under the path the plain boxes already built, and fills it from those collected settings.
 * WriteNode creates missing elements along a slash path, and FindNode only looks one up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Galmelia.Reporting
{
	/// <summary>
	/// Formats XML into an xml-document which can be used with an form-parser.
	/// </summary>
	public class RefundNLXmlFormatter
	{
		#region private variables

		/// <summary>
		/// Path of the form configuration file. Write reads it again on every call, so nothing from
		/// the file is cached between calls.
		/// </summary>
		private string m_FormXmlFilePath;

		#endregion

		/// <summary>
		/// Only stores the path. The file is not opened until Write runs, so a bad path fails there
		/// and not here.
		/// </summary>
		public RefundNLXmlFormatter(string formXmlFilePath)
		{
			m_FormXmlFilePath = formXmlFilePath;
		}

		/// <summary>
		/// Formats the information in the declaration by the reporter in the form-xml.
		/// </summary>
		public string Write(Reporter reporter, Refund refund)
		{
			//Load configurationfile for Intervat form
			XmlDocument m_FormXmlDocument = new XmlDocument();
			// Load throws if the file is missing or is not well-formed XML, before anything has
			// been written to the output.
			m_FormXmlDocument.Load(m_FormXmlFilePath);
			//Created xml document to which we are going to write
			XmlDocument outputXml = new XmlDocument();
			// Line box settings are gathered in form order. That order later sets the order of the
			// child nodes inside every line element.
			List<RefundLineBox> refundLineBoxes = new List<RefundLineBox>();


			// Only FormBox elements directly under Declaration/FormPage are read, in document
			// order.
			XmlNodeList formBoxes = m_FormXmlDocument.SelectNodes("Declaration/FormPage/FormBox");
			
			//Loop through all boxes
			for (int i = 0; i < formBoxes.Count; i++)
			{
				// The XPath element gives the place in the output where the box value goes.
				XmlNode xPathNode = formBoxes[i].SelectSingleNode("XPath");
				if (xPathNode == null)
				{
					// A box without an XPath ends the whole scan, not just this box, so boxes
					// listed after it in the form file are neither written nor collected as line
					// boxes.
					break;
				}
				//Check if formbox is in a refund/return line
				if (formBoxes[i].SelectSingleNode("*/@StartLine") == null)
				{
					//No line boxes
					string boxValue = string.Empty;
					//Check is the box value is coded in the database

					XmlNode databaseContentNode = formBoxes[i].SelectSingleNode("DatabaseContent");
					// The sources are tried in a fixed order: DatabaseContent first, then
					// UserContent, then a fixed value. A box that has more than one source only
					// uses the first one found.
					if (databaseContentNode != null)
					{
						// The FieldName attribute of DatabaseContent selects a reporter or refund
						// field.
						boxValue = GetDatabaseContentBoxValue(databaseContentNode, reporter, refund);
					}
					else if (formBoxes[i].SelectSingleNode("UserContent") != null)
					{
						// The user value is looked up by the box's ID attribute.
						boxValue = GetUserContentBoxValue(refund, formBoxes[i]);
					}
					else
					{
						// If the box has no FixedValueBoxContent either, the node is still
						// written, with empty text.
						boxValue = GetFixedValueBoxValue(formBoxes[i]);
					}
					//Write it to the new Xml document
					WriteNode(outputXml, null, xPathNode.InnerText, boxValue);
				}
				else
				{
					//Get the information from boxes contained in the line boxes
					AddRefundLineBoxConfiguration(formBoxes[i], refundLineBoxes);
				}
			}

			//Schreef de normale regeling boxes al naar die xmldocument.
			for (int i = 0; i < refund.Lines.Count; i++)
			{
				// Each refund line gets its own new element, so lines appear in the output in list
				// order and never share child nodes.
				RefundLine line = refund.Lines[i];
				// The first collected line box sets the line root name and the parent path for
				// every line. All line boxes are therefore expected to share this prefix, and
				// there must be at least one line box whenever the refund has lines.
				string lineRootNode = refundLineBoxes[0].LineRootNode;
				string lineCompleteXPath = refundLineBoxes[0].XPath;
				// The first occurrence of the root name in the path is taken as the line element.
				// Example: XPath "Decl/Refund/Item/Amount" with root "Item" gives index 12, so the
				// parent path is "Decl/Refund/".
				int beginOfLineRootNode = lineCompleteXPath.IndexOf(lineRootNode);
				//Set the node/path till the line box
				XmlNode returnLinesNode = FindNode(outputXml, lineCompleteXPath.Substring(0, beginOfLineRootNode));
				//Create a Line-xml node (returnlines_line)
				XmlNode lineNode = outputXml.CreateElement(lineRootNode);
				// The parent path must already exist in the output, written by a plain box in the
				// first pass, because FindNode does not create nodes and returns null when a step
				// is missing.
				returnLinesNode.AppendChild(lineNode);
				// This moves the offset past the root name and its slash. In the example, 12 + 4 +
				// 1 = 17, so StripLineXPath turns "Decl/Refund/Item/Amount" into "Amount", which
				// is then written relative to the line node.
				beginOfLineRootNode += lineRootNode.Length + 1;
				// FieldIDs are compared in upper case, so their case in the form file does not
				// matter. A line box with an unrecognised FieldID writes nothing.
				foreach (RefundLineBox lineboxconf in refundLineBoxes)
				{
					//Loop trough the refundLines boxes
					if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SEQUENCENUMBER")
					{
						// The sequence number counts from one: the first refund line gets "1".
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), (i + 1).ToString());
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_REFERENCENUMBER")
					{
						// This field takes the line's InvoiceNumber, not its
						// SupplierInvoiceNumber.
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.InvoiceNumber);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_ISSUINGDATE")
					{
                        // The invoice date is written as eight digits with no separators. The
                        // header dates in GetDatabaseContentBoxValue use dashes instead.
                        WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.InvoiceDate.ToString("yyyyMMdd"));
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SUPPLIERNAME")
					{
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.SupplierName);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SUPPLIERADDRESS")
					{
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.SupplierAddress);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SUPPLIERCOUNTRY")
					{
						// A line with no supplier country still gets the node, with empty text.
						string country = string.Empty;
						if (line.SupplierCountry != null) 
						{
							country = line.SupplierCountry.GetISOCode();
						}
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), country);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SUPPLIERVATNUMBER")
					{
						// A missing supplier VAT number gives an empty node rather than an error.
						string vatNumber = string.Empty;
						if (line.SupplierVATNumber != null)
						{
							vatNumber = line.SupplierVATNumber.VATNrValue;
						}
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), vatNumber);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_SUPPLIERVATNUMBERISSUEDBY")
					{
						// The issuing country comes from the VAT number itself, not from the
						// supplier country. Both the VAT number and its country must be set,
						// otherwise the node is left empty.
						string vatIssuedBy = string.Empty;
						if (line.SupplierVATNumber != null && line.SupplierVATNumber.VATNrCountry != null)
						{
							vatIssuedBy = line.SupplierVATNumber.VATNrCountry.GetISOCode();
						}
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), vatIssuedBy);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_NATUREOFITEM")
					{
						// Written exactly as stored. SetNatureGoodsService(-1) stores an empty
						// string, which produces an empty node here.
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.NatureGoodsService);
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_TAXABLEBASIS")
					{
						// Amounts use two decimals with a dot as decimal separator, whatever the
						// culture, for example 12.5 becomes "12.50".
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.TaxableBasis.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_TAXABLEBASISCURRENCY")
					{
						// A line has a single currency. It is written for the taxable basis, the
						// VAT and the deductible VAT alike.
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.Currency.GetCurrencyText());
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_VAT")
					{
						// Same two-decimal, dot-separated format as the taxable basis.
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.VAT.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_VATCURRENCY")
					{
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.Currency.GetCurrencyText());
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_VATDEDUCTIBLE")
					{
						// Same two-decimal, dot-separated format as the taxable basis.
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.VATDeductible.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
					}
					else if (lineboxconf.FieldID.ToUpper() == "RETURNLINES_VATDEDUCTIBLECURRENCY")
					{
						WriteNode(outputXml, lineNode, StripLineXPath(lineboxconf.XPath, beginOfLineRootNode), line.Currency.GetCurrencyText());
					}
				}

			}

			// No XML declaration was added to the document, so the returned text starts directly
			// with the root element.
			return outputXml.InnerXml;
		}

		/// <summary>
		/// Returns the rest of the path starting at the given offset. With offset 17 on
		/// "Decl/Refund/Item/Amount" it returns "Amount".
		/// </summary>
		private string StripLineXPath(string completeXPath, int startOfLineXPath)
		{
			return completeXPath.Substring(startOfLineXPath, completeXPath.Length - startOfLineXPath);
		}

		/// <summary>
		/// Every DatabaseContent node must carry a FieldName attribute. Names are compared in upper
		/// case, and an unknown name gives an empty string.
		/// </summary>
		private string GetDatabaseContentBoxValue(XmlNode databaseContentNode, Reporter reporter, Refund refund)
		{
			if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_COUNTRYISO")
			{
				return reporter.Country.GetISOCode();
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_NAME")
			{
				return reporter.Name;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_ADDRESS")
			{
				// The street and the house number are joined with one space between them. If
				// HouseNumber is empty, the result ends in a space.
				return string.Format("{0} {1}", reporter.Address, reporter.HouseNumber);
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_STREET")
			{
				return reporter.Address;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_STREETNUMBER")
			{
				return reporter.HouseNumber;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_ZIP")
			{
				return reporter.ZIP;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_CITY")
			{
				return reporter.City;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_VATNUMBER")
			{
				// GetVATNumber returns null when none of the reporter's VAT numbers has the
				// refund's country. A reporter used here needs a VAT number for that country.
				return reporter.GetVATNumber(refund.Country).VATNrValue;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "REPORTER_EMAIL")
			{
				return reporter.Email;
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "RETURN_STARTDATE")
			{
				DateTime t = refund.Period.StartDate;
				// Period dates are written with dashes, year first.
				return t.ToString("yyyy-MM-dd");
			}
			else if (databaseContentNode.Attributes["FieldName"].Value.ToUpper() == "RETURN_ENDDATE")
			{
				return refund.Period.EndDate.ToString("yyyy-MM-dd");
			}
			return string.Empty;
		}

		/// <summary>
		/// A box with no entry in the refund's user boxes gets an empty string. The box must have
		/// an ID attribute.
		/// </summary>
		private string GetUserContentBoxValue(Refund refund, XmlNode formBoxNode)
		{
			if (refund.UserBoxes.ContainsKey(formBoxNode.Attributes["ID"].Value))
			{
				return refund.UserBoxes[formBoxNode.Attributes["ID"].Value];
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the inner text of FixedValueBoxContent, or an empty string if the box has none.
		/// </summary>
		private string GetFixedValueBoxValue(XmlNode formBoxNode)
		{
			XmlNode fixedValueBoxContentNode = formBoxNode.SelectSingleNode("FixedValueBoxContent");
			if (fixedValueBoxContentNode != null)
			{
				return fixedValueBoxContentNode.InnerText;
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds the refund line box configuration to the list of refund line box configurations so it can be used later.
		/// </summary>
		private void AddRefundLineBoxConfiguration(XmlNode refundLineBoxConfiguration, List<RefundLineBox> refundLineBoxes)
		{
			// Stores the settings of one line box so that Write can use them for each refund line.
			RefundLineBox lineBox = new RefundLineBox();
			lineBox.XPath = refundLineBoxConfiguration.SelectSingleNode("XPath").InnerText;
			lineBox.FieldID = refundLineBoxConfiguration.Attributes["ID"].InnerText;
			lineBox.StartLine = refundLineBoxConfiguration.SelectSingleNode("*/@StartLine").InnerText;
			lineBox.EndLine = refundLineBoxConfiguration.SelectSingleNode("*/@EndLine").InnerText;
			// The XPath element of a line box must carry a LineRootNode attribute naming the
			// repeated line element.
			lineBox.LineRootNode = refundLineBoxConfiguration.SelectSingleNode("XPath").Attributes["LineRootNode"].InnerText;
			refundLineBoxes.Add(lineBox);
		}

		#region Private Refund Line writing functions

		/// <summary>
		/// Writes a node to the formattedXml. If ReturnxPath is unknown or incomplete the missing nodes will be created.
		/// </summary>
		/// <param name="formattedXml">Document to write to.</param>
		/// <param name="xPath">Xpath of the node.</param>
		/// <param name="value">Value of the node.</param>
		private XmlNode WriteNode(XmlDocument formattedXml, XmlNode addToNode, string xPath, string value)
		{
			// This makes an attribute step its own path segment. "A/B@Id" becomes "A/B/@Id" and
			// splits into A, B and @Id. Empty entries from doubled slashes are dropped.
			xPath = xPath.Replace("@", "/@");
			string[] elements = xPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
			XmlNode tempNode = addToNode;
			bool bNodeIsAttribute = false;
			for (int i = 0; i < elements.Length; i++)
			{
				// When no start node is given, the first segment is resolved at the document root.
				// That root element is created only once, so every XPath written this way has to
				// begin with the same root name.
				if (tempNode == null)
				{
					if (formattedXml.SelectSingleNode(elements[0]) == null)
					{
						//Create node if it does not exist.
						tempNode = formattedXml.CreateElement(elements[0]);
						//Add it to the inputxml
						formattedXml.AppendChild(tempNode);
					}
					else
					{
						tempNode = formattedXml.SelectSingleNode(elements[0]);
					}
				}
				else if (i == elements.Length - 1 && elements[i].StartsWith("@"))
				{
					//This is an attribute
					string attributeName = elements[i].Substring(1, elements[i].Length - 1);
					XmlAttribute attribute = formattedXml.CreateAttribute(attributeName);
					attribute.Value = value;
					bNodeIsAttribute = true;
					// If the element already has an attribute with this name, the appended
					// attribute replaces it.
					tempNode.Attributes.Append(attribute);
				}
				else if (tempNode.SelectSingleNode(elements[i]) == null)
				{
					//Create node if it does not exist.
					XmlNode newNode = formattedXml.CreateElement(elements[i]);
					tempNode.AppendChild(newNode);
					tempNode = newNode;
				}
				else
				{
					tempNode = tempNode.SelectSingleNode(elements[i]);
				}
			}
			// For an attribute, the element's text is left alone. The element that owns the
			// attribute is what gets returned.
			if (tempNode != null && !bNodeIsAttribute)
			{
				tempNode.InnerText = value;
			}
			return tempNode;
		}

		/// <summary>
		/// Walks the path one segment at a time from the document root and returns null as soon as
		/// a step is missing. An empty path also gives null.
		/// </summary>
		private XmlNode FindNode(XmlDocument formattedXml, string xPath)
		{

			xPath = xPath.Replace("@", "/@");
			string[] elements = xPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
			XmlNode returnNode = null;
			if (elements.Length > 0)
			{
				returnNode = formattedXml.SelectSingleNode(elements[0]);
				for (int i = 1; i < elements.Length; i++)
				{
					if (returnNode == null)
					{
						break;
					}
					returnNode = returnNode.SelectSingleNode(elements[i]);
				}
			}
			return returnNode;
		}

		#endregion

		#region Private Classes

		/// <summary>
		/// Simple struct to stock the form box configuration so it can be used later.
		/// </summary>
		private class RefundLineBox
		{
			/// <summary>
			/// XPath holds the full path, including the line root. FieldID is the box's ID
			/// attribute, which Write compares in upper case.
			/// </summary>
			public string XPath { get; set; }
			public string FieldID { get; set; }
			public string StartLine { get; set; }
			public string EndLine { get; set; }
			/// <summary>
			/// LineRootNode is the name of the element that Write repeats once per refund line.
			/// </summary>
			public string LineRootNode { get; set; }
		}
		#endregion
	}
}
