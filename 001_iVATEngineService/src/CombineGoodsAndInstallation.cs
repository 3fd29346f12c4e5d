using System;
using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// Combines goods and installation: if item classification code 253 or 274
    /// is present, goods with code 100 are changed to 110; if code 100 or 110
    /// is present, codes 253 and 274 are changed to 110
    /// </summary>
    public class CombineGoodsAndInstallation: IEngineInputPreProcessor
    {

        /// <summary>
        /// Combines goods and installation: if item classification code 253 or 274
        /// is present, goods with code 100 are changed to 110; if code 100 or 110
        /// is present, codes 253 and 274 are changed to 110
        /// </summary>
        /// <param name="preProcessDocument">The document to be preprocessed</param>
        /// <exception cref="ArgumentNullException">preProcessDocument cannot be null</exception>
        public void Execute(XmlDocument preProcessDocument)
        {
            if (preProcessDocument == null)
            {
                throw new ArgumentNullException("preProcessDocument", "Document submitted for preprocessing is null");
            }

            // All four flags are read before any replacement, so each rule below sees the codes as
            // submitted, not codes written by an earlier replacement in this method.
            bool hasHandicraftGoods = (GetItemClassificationCodeNodes(preProcessDocument, "100").Count > 0);
            bool hasInstallation = (GetItemClassificationCodeNodes(preProcessDocument, "110").Count > 0);
            bool hasSpecialGoods = (GetItemClassificationCodeNodes(preProcessDocument, "253").Count > 0);
            bool hasSpecialInstallation = (GetItemClassificationCodeNodes(preProcessDocument, "274").Count > 0);

            // Non-short-circuit OR; both flags are plain locals, so the result is the same as with
            // ||.
            if (hasSpecialGoods | hasSpecialInstallation)
            {
                // With 253 or 274 present, every 100 becomes 110; 253 and 274 themselves are left
                // alone here.
                ReplaceClassificationCode(preProcessDocument, "100", "110");
            }

            // Uses flags taken before the 100 to 110 rewrite above, so a document that held 100
            // and 253 ends with all three codes as 110.
            if (hasHandicraftGoods | hasInstallation)
            {
                ReplaceClassificationCode(preProcessDocument, "274", "110");
            }

            if (hasHandicraftGoods | hasInstallation)
            {
                ReplaceClassificationCode(preProcessDocument, "253", "110");
            }
        }

        /// <summary>
        /// Gets all XmlNodes with the item classification code given
        /// </summary>
        private XmlNodeList GetItemClassificationCodeNodes(XmlDocument selectFromDocument, String classificationCode)
        {

            // The code is inserted unquoted, so the XPath compares numerically: a node holding
            // "0100" or " 100 " also matches "100".
            return selectFromDocument.SelectNodes(String.Format("//iVATEngineInput/Item/Properties/ItemClassificationCode[.={0}]", classificationCode));
        }

        /// <summary>
        /// Replaces all XmlNodes that have the given classification code with a new classification code.
        /// If no node has the current classification code, this method does nothing.
        /// </summary>
        private void ReplaceClassificationCode(XmlDocument preProcessDocument, String currentClassificationCode, String newClassificationCode)
        {
            XmlNodeList classificationCodeNodes = GetItemClassificationCodeNodes(preProcessDocument, currentClassificationCode);
            foreach (XmlNode classificationCodeNode in classificationCodeNodes)
            {
                classificationCodeNode.InnerText = newClassificationCode;
            }
        }
    }
}
