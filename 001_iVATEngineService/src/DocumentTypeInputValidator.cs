using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// Validates document type to see if it is a number between 0-28.
    /// A document type decides how the engine should handle the invoice.
    /// </summary>
    public class DocumentTypeInputValidator : IEngineInputValidator
    {
        /// <summary>
        /// Validates document type to see if it is a number between 0-28.
        /// A document type decides how the engine should handle the invoice.
        /// </summary>
        /// <param name="validateDocument">Document to be validated</param>
        /// <returns>Returns true if iVATInputDocument has valid DocumentType</returns>
        public bool Validate(XmlDocument validateDocument)
        {
            // The path is relative to the document node, so only a DocumentType under a root
            // iVATEngineInput counts.
            XmlNode documentTypeNode = validateDocument.SelectSingleNode("./iVATEngineInput/InvoiceProperties/DocumentType");

            if (documentTypeNode == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(documentTypeNode.InnerText))
            {
                return false;
            }

            int documentType;

            // TryParse rejects values beyond the Int32 range and decimals such as "3.0"; leading
            // or trailing whitespace is accepted.
            if (!int.TryParse(documentTypeNode.InnerText, out documentType))
            {
                return false;
            }

            // Accepted range is 0 to 28 inclusive; both ends are valid.
            if (documentType < 0)
            {
                return false;
            }

            if (documentType > 28)
            {
                return false;
            }

            return true;
        }

        public string GetErrorMessage()
        {
            return "Invalid DocumentType";
        }
    }
}
