/*
 * Checks that the input document has at least one Item/Properties/ItemClassificationCode under the
 * iVATEngineInput root and that every such element has text. It also supplies the fixed message a
 * caller reports when the check fails.
 */
using System;
using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// ItemClassificationInputValidator
    /// </summary>
    public class ItemClassificationInputValidator : IEngineInputValidator
    {
        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="validateDocument"></param>
        /// <returns></returns>
        public bool Validate(XmlDocument validateDocument)
        {
            // The path starts at the document node, so nothing matches unless the root element is
            // named iVATEngineInput.
            XmlNodeList itemClassificationCodeNodes = validateDocument.SelectNodes("./iVATEngineInput/Item/Properties/ItemClassificationCode");

            if (itemClassificationCodeNodes.Count <= 0)
            {
                return false;
            }

            foreach (XmlNode itemClassificationNode in itemClassificationCodeNodes)
            {
                if (itemClassificationNode == null)
                    return false;
                // Only zero-length text fails; a code made of spaces has a nonzero length and
                // passes.
                if (itemClassificationNode.InnerText.Length <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// GetErrorMessage
        /// </summary>
        /// <returns></returns>
        public string GetErrorMessage()
        {
            return "ItemClassificationCode not found";
        }
    }
}
