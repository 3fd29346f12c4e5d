using System;
using System.Linq;
using System.Xml;

namespace iVATEngineService
{
	/// <summary>
	/// Combines transport services and goods so that items with 
	/// classification code 206 are changed to 100 when the document 
	/// holds any item with a code from 100 to 199
	/// </summary>
    public class CombineTransportServicesAndGoodsPreProcessor: IEngineInputPreProcessor
    {
        /// <summary>
        /// Combines transport services and goods so that items with 
        /// classification code 206 are changed to 100 when the document 
        /// holds any item with a code from 100 to 199
        /// </summary>
        /// <exception cref="ArgumentNullException">preProcessDocument cannot be null</exception>
        public void Execute(XmlDocument preProcessDocument)
        {
            if (preProcessDocument == null)
            {
                throw new ArgumentNullException("preProcessDocument", "Document submitted for preprocessing is null");
            }

            // If ItemClassificationCode is 100-199, all items with Itemclassification 206 should be set to 100

            if (!(preProcessDocument.SelectNodes("//iVATEngineInput/Item/Properties/ItemClassificationCode[.>=100 and .<200]").Count > 0))
            {
                return;
            }

            // 206 itself is outside 100 to 199, so items already rewritten to 100 do not affect
            // the condition checked above.
            foreach (XmlNode itemClassificationNode in preProcessDocument.SelectNodes("//iVATEngineInput/Item/Properties/ItemClassificationCode[.=206]"))
            {
                itemClassificationNode.InnerText = "100";
            }
        }

    }
}
