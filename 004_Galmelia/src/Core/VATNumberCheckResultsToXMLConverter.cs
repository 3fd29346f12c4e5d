/*
 * Writes a VATNumberCheckResult as XML using the element names that VATNumberCheckResult's XML
 * constructor reads back. ResultCode is always written. The check date is written only when set.
 * Owner details are written only for approved results that have OwnerData, and an error message
 * only for rejected ones. The XML is written to a UTF-8 memory stream and then read back into a
 * string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Galmelia.Core
{    public class VATNumberCheckResultsToXMLConverter
    {
        /// <summary>
        /// Convert VATNumberCheckResults to XML
        /// </summary>
        /// <param name="checkResult"></param>
        /// <returns></returns>
        public static string ConvertVATCheckResultToXML(Core.BaseClasses.VATNumberCheckResult checkResult)
        {
            return InsertCheckResultsIntoXML(checkResult);
        }

        private static string InsertCheckResultsIntoXML(Core.BaseClasses.VATNumberCheckResult checkResult)
        {

            string returnxml = string.Empty;
            MemoryStream ms = new MemoryStream();
            XmlTextWriter w = new XmlTextWriter(ms, Encoding.UTF8);
            w.WriteStartDocument();
            w.WriteStartElement("OnlineVATCheckResults");
            // The enum is written as its integer, for example "1". The parser converts it back
            // with Convert.ToInt16 and a cast.
            w.WriteElementString("ResultCode", ((int)checkResult.Result).ToString());

            // FromOADate(0) is the value InitProperties uses for "no check date", so in that case
            // the element is left out.
            if (checkResult.ViesCheckDateTime != DateTime.FromOADate(0))
            {
                // Written in the invariant culture, which the reader also parses with.
                w.WriteElementString("ViesCheckDateTime", checkResult.ViesCheckDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            }

            // Results other than approved or rejected get no AdditionalInformation and no
            // ErrorMessage, only ResultCode and the optional date.
            if (checkResult.Result == Core.BaseClasses.VATNumberCheckResultType.approved)
            {
                if (checkResult.OwnerData != null)
                {
                    w.WriteStartElement("AdditionalInformation");
                    w.WriteElementString("Name", checkResult.OwnerData.Name);
                    w.WriteElementString("Street", checkResult.OwnerData.Street);
                    w.WriteElementString("Number", checkResult.OwnerData.Number);
                    w.WriteElementString("Zip", checkResult.OwnerData.Zip);
                    w.WriteElementString("City", checkResult.OwnerData.City);
                    w.WriteElementString("ResultDetailsCode", ((int)checkResult.OwnerData.DetailsResult).ToString());
                    if (!(string.IsNullOrEmpty(checkResult.RequestIdentifier)))
                        w.WriteElementString("RequestIdentifier", checkResult.RequestIdentifier);
                    w.WriteEndElement();

                }
            }
            else if (checkResult.Result == Core.BaseClasses.VATNumberCheckResultType.rejected)
            {
                // This service code is replaced with readable text. Any other message is written
                // unchanged, including an empty one.
                if (checkResult.ErrorMessage == "MS_UNAVAILABLE")
                    w.WriteElementString("ErrorMessage", "Member service temporarily unavailable.");
                else
                    w.WriteElementString("ErrorMessage", checkResult.ErrorMessage);
            }
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
            // The stream is at its end after writing, so it is rewound before reading.
            // StreamReader detects the UTF-8 byte order mark the writer emitted, so the mark is
            // not part of the returned string.
            ms.Position = 0;
            StreamReader r = new StreamReader(ms);
            try
            {
                returnxml = r.ReadToEnd();
            }
            finally
            {
                r.Dispose();
            }
            w.Close();
            return returnxml;
        }

    }

}
