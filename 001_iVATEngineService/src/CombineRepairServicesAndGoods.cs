using System;
using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// Combines items with item classification codes 100 and 253 
    /// into the code whose items have the highest total value
    /// </summary>
    public class CombineRepairServicesAndGoods : IEngineInputPreProcessor
    {
        /// <summary>
        /// Combines items with item classification codes 100 and 253 
        /// into the code whose items have the highest total value
        /// </summary>
        /// <param name="preProcessDocument">Adds the TotalAmountExclVAT of each code together and 
        /// changes all items to the code with most value.
        /// If the item classification codes 253 and 100 are not both included
        /// nothing is changed</param>
        /// <exception cref="ArgumentNullException">preProcessDocument cannot be null</exception>
        public void Execute(XmlDocument preProcessDocument)
        {
            if (preProcessDocument == null)
            {
                throw new ArgumentNullException("preProcessDocument", "Document submitted for preprocessing is null");
            }

            // Returns unless both 253 and 100 occur; a document with only one of them is left
            // unchanged.
            if (!(preProcessDocument.SelectNodes("//iVATEngineInput/Item/Properties/ItemClassificationCode[.=253]").Count > 0) || !(preProcessDocument.SelectNodes("//iVATEngineInput/Item/Properties/ItemClassificationCode[.=100]").Count > 0))
            {
                return;
            }

            double valueOfClassificationCode253 = CalculateTotalValue(preProcessDocument, 253);
            double valueOfClassificationCode100 = CalculateTotalValue(preProcessDocument, 100);

            // On a tie, including two zero totals, 253 is rewritten to 100.
            if (valueOfClassificationCode253 > valueOfClassificationCode100)
            {
                ReplaceItemClassificationCode(preProcessDocument, 100, 253);
            }
            else
            {
                ReplaceItemClassificationCode(preProcessDocument, 253, 100);
            }
        }

		/// <summary>
        /// Replaces all values of a item classification code with another
        /// </summary>
        /// <param name="originalClassificationCode">what item classification code should change</param>
        /// <param name="newClassificationCode">what item classification code to change it to</param>
        private void ReplaceItemClassificationCode(XmlDocument preProcessDocument, int originalClassificationCode, int newClassificationCode)
        {
            XmlNodeList itemClassificationNodes = preProcessDocument.SelectNodes(String.Format("//iVATEngineInput/Item/Properties/ItemClassificationCode[.={0}]", originalClassificationCode));

            foreach (XmlNode itemClassificationNode in itemClassificationNodes)
            {
                itemClassificationNode.InnerText = newClassificationCode.ToString();
            }
        }

        /// <summary>
        /// Calculate total value of item classification code
        /// </summary>
        /// <param name="classificationCode">For what classification code should the value be calculated for</param>
        /// <returns>Returns the total sum of TotalAmountExclVAT for the classification code given</returns>
        private double CalculateTotalValue(XmlDocument preProcessDocument, int classificationCode)
        {
            double totalValue = 0;
            // Selects amounts of every Properties element whose classification code equals the
            // number; an item without a TotalAmountExclVAT node adds nothing.
            XmlNodeList totalAmountExclVATNodes = preProcessDocument.SelectNodes(String.Format("//iVATEngineInput/Item/Properties[ItemClassificationCode={0}]/Amounts/TotalAmountExclVAT", classificationCode));

            for (int i = 0; i < totalAmountExclVATNodes.Count; i++)
            {
                XmlNode linenode = totalAmountExclVATNodes[i];
                // Double.Parse uses the current culture, so "12.5" and "12,5" are read differently
                // depending on the server locale; an empty or non-numeric amount throws and fails
                // preprocessing.
                totalValue += Double.Parse(linenode.InnerText);
            }

            return totalValue;
        }
    }
}
