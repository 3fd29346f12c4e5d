/*
 * Collects per-item responses and an optional request-level exception, then serializes them as one
 * iVATEngineResponse XML string. ToString concatenates each item's own XML and appends the
 * exception last. It adds an XML declaration only when a default encoding is configured.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace iVATEngineService
{
	public class iVATEngineResponseDocument : IResponseDocument
	{
		private List<iVATEngineResponseItem> m_EngineResponseItems;
		private iVATEngineException m_EngineException;

		public iVATEngineResponseDocument()
		{
			m_EngineResponseItems = new System.Collections.Generic.List<iVATEngineResponseItem>();
		}

		public List<iVATEngineResponseItem> EngineResponseItems
		{
			get { return m_EngineResponseItems; }
			set { m_EngineResponseItems = value; }
		}

		#region IResponseDocument Members

		public void AddEngineException(string exceptionMessage)
		{
			// A null message is ignored, and a later call replaces an earlier exception, so only
			// the last one is serialized.
			if (exceptionMessage != null)
			{
				m_EngineException = new iVATEngineException(exceptionMessage);
			}
		}

		public override string ToString()
		{
			XmlDocument document = new XmlDocument();
			XmlNode responseNode = document.CreateElement("iVATEngineResponse");
			document.AppendChild(responseNode);

			//we add the xml declaration and specify the enconding to the engine reponse document if not null
			string encoding = iVATEngineServiceSettings.DefaultXMLEncoding();
			if (!String.IsNullOrEmpty(encoding))
			{
				XmlDeclaration xmldecl;
				xmldecl = document.CreateXmlDeclaration("1.0", null, null);
				xmldecl.Encoding = encoding;
				// The declaration must come before the root element, which is why InsertBefore is
				// used here rather than AppendChild.
				document.InsertBefore(xmldecl, responseNode);
			}
			
			StringBuilder rootBuilder = new StringBuilder();
			for (int i = 0; i < this.m_EngineResponseItems.Count; i++)
			{
				rootBuilder.Append(this.m_EngineResponseItems[i].ToString());
			}

			if (this.m_EngineException != null)
			{
				rootBuilder.Append(this.m_EngineException.ToString());
			}

			// Setting InnerXml parses the concatenated fragments, so each item string must be
			// well-formed XML. document.InnerXml then includes the declaration when one was added.
			responseNode.InnerXml = rootBuilder.ToString();
			return document.InnerXml;
		}

		#endregion
	}
}
