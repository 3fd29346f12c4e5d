/*
 * Holds the result for one analysed item and renders it as an Item XML element. Its content is the
 * engine's analysis XML, or the exception when no analysis response is set. After that, the
 * caller's reference, the original invoice number and line, and the engine version used are
 * appended as child elements when present. The constructor marks optional values as unset with
 * null and -1.
 */
using System.Xml;

namespace iVATEngineService
{
	public class iVATEngineResponseItem
	{
		private string m_OwnItemReference;
		private string m_OriginalInvoiceNumber;
		private int m_OriginalInvoiceLineNumber;
		private EngineItemAnalysisResponse m_EngineItemResponseDocument;
		/// <summary>
		/// Passed through to GetEngineResultAsXml, and the constructor sets it to true.
		/// </summary>
		private bool m_IncludeReportingDocument;
		private string m_OwnVatCode;
		private iVATEngineException m_EngineException;

		public iVATEngineResponseItem()
		{
			m_EngineException = null;
			m_OwnItemReference = null;
			m_OriginalInvoiceNumber = null;
			// -1 means no line number; ToString writes the line only when it is above zero.
			m_OriginalInvoiceLineNumber = -1;
			m_IncludeReportingDocument = true;
		}

		public iVATEngineResponseItem(string ownItemReference, string originalInvoiceNumber, int originalInvoiceLineNumber)
			: this()
		{
			m_OwnItemReference = ownItemReference;
			m_OriginalInvoiceNumber = originalInvoiceNumber;
			m_OriginalInvoiceLineNumber = originalInvoiceLineNumber;
		}

		public string OwnItemReference
		{
			get { return m_OwnItemReference; }
			set { m_OwnItemReference = value; }
		}

		public string OriginalInvoiceNumber
		{
			get { return m_OriginalInvoiceNumber; }
			set { m_OriginalInvoiceNumber = value; }
		}

		public int OriginalInvoiceLineNumber
		{
			get { return m_OriginalInvoiceLineNumber; }
			set { m_OriginalInvoiceLineNumber = value; }
		}

		public EngineItemAnalysisResponse EngineItemResponseDocument
		{
			get { return m_EngineItemResponseDocument; }
			set { m_EngineItemResponseDocument = value; }
		}

		public bool IncludeReportingDocument
		{
			get { return m_IncludeReportingDocument; }
			set { m_IncludeReportingDocument = value; }
		}

		public string OwnVatCode
		{
			get { return m_OwnVatCode; }
			set { m_OwnVatCode = value; }
		}

		/// <summary>
		/// A null message is ignored; otherwise the new exception replaces any earlier one. It is
		/// serialized only when no analysis response is set.
		/// </summary>
		public void AddEngineException(string exceptionMessage)
		{
			if (exceptionMessage != null)
			{
				m_EngineException = new iVATEngineException(exceptionMessage);
			}
		}

		public override string ToString()
		{
			XmlDocument document = new XmlDocument();
			XmlNode itemNode = document.CreateElement("Item");
			document.AppendChild(itemNode);

			// The content goes in through InnerXml before any child is appended, because setting
			// InnerXml replaces all existing children. When both are set, the analysis response
			// wins over the exception.
			if (this.m_EngineItemResponseDocument != null)
			{
				itemNode.InnerXml = this.m_EngineItemResponseDocument.GetEngineResultAsXml(this.m_IncludeReportingDocument, this.m_OwnVatCode);
			}
			else if (this.m_EngineException != null)
			{
				itemNode.InnerXml = this.m_EngineException.ToString();
			}

			if (this.m_OwnItemReference != null)
			{
				XmlNode ownItemReferenceNode = document.CreateElement("OwnItemReference");
				ownItemReferenceNode.InnerText = this.m_OwnItemReference;
				itemNode.AppendChild(ownItemReferenceNode);
			}

			bool invoiceNoSubmitted = false;
			if (this.m_OriginalInvoiceNumber != null)
			{
				XmlNode originalInvoiceNumberNode = document.CreateElement("OriginalInvoiceNumber");
				originalInvoiceNumberNode.InnerText = this.m_OriginalInvoiceNumber;
				itemNode.AppendChild(originalInvoiceNumberNode);
				invoiceNoSubmitted = true;
			}

			if (invoiceNoSubmitted == true && this.m_OriginalInvoiceLineNumber > 0)
			{
				XmlNode originalInvoiceLineNumberNode = document.CreateElement("OriginalInvoiceLineNumber");
				originalInvoiceLineNumberNode.InnerText = this.m_OriginalInvoiceLineNumber.ToString();
				itemNode.AppendChild(originalInvoiceLineNumberNode);
			}

			// UsedEngineVersion is read only when an analysis response exists, and a null version
			// writes no element.
			if (this.m_EngineItemResponseDocument != null)
			{
				string engineVersion = this.m_EngineItemResponseDocument.UsedEngineVersion;
				if (engineVersion != null)
				{
					XmlNode engineVersionNode = document.CreateElement("UsedEngineVersion");
					engineVersionNode.InnerText = engineVersion;
					itemNode.AppendChild(engineVersionNode);
				}
			}
			
			return document.InnerXml;
		}
	}
}
