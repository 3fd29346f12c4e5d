// Stand-in for the COM engine server IvatServer (the VAT engine), which is not available on this
// machine. It keeps the interop shape the engine service calls (IComIvatEngineFactory,
// ComIvatEngineFactoryClass, IComIvatEngine, ComIvatEngine, ComIvatEngineClass) and answers from
// the invoice it is given with a small rule set: the country of the transaction is the item's
// CountryOperation, else its ShipTo/CountryArrival, else the customer's country; the VAT rate is
// that country's standard rate, or 0 (reverse charge) when supplier and customer are in different
// countries and the customer has a VAT number. Without a known country the answer is an
// UnknownFact. An EngineServiceHealthCheckFile comes back as it went in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace IvatServer
{
    public interface IComIvatEngine
    {
        void SetLanguage(int language, out int outLanguage);
        void SetXMLInvoice(string xmlInvoice, out int returnValue);
        void GetXMLResponse(out string response, out int result);
        void GetErrorMessage(out string errorMessage);
        void GetOwnVATCode(int ownVatCodeId, out string ownVatCode);
        void GetReportingDocument(out string reportingDocument);
        void GetEngineVersion(out string engineVersion);
    }

    [CoClass(typeof(ComIvatEngineClass))]
    public interface ComIvatEngine : IComIvatEngine
    {
    }

    public interface IComIvatEngineFactory
    {
        void CreateIvatEngine(out ComIvatEngine engine);
    }

    public class ComIvatEngineFactoryClass : IComIvatEngineFactory
    {
        public void CreateIvatEngine(out ComIvatEngine engine)
        {
            engine = new ComIvatEngineClass();
        }
    }

    public class ComIvatEngineClass : ComIvatEngine
    {
        private const string EngineVersion = "1.0.0-standin";

        // Standard VAT rates (percent) of the EU member states.
        private static readonly Dictionary<string, decimal> StandardRates = new Dictionary<string, decimal>
        {
            { "AT", 20 }, { "BE", 21 }, { "BG", 20 }, { "CY", 19 }, { "CZ", 21 }, { "DE", 19 }, { "DK", 25 },
            { "EE", 22 }, { "ES", 21 }, { "FI", 24 }, { "FR", 20 }, { "GR", 24 }, { "HR", 25 }, { "HU", 27 },
            { "IE", 23 }, { "IT", 22 }, { "LT", 21 }, { "LU", 17 }, { "LV", 21 }, { "MT", 18 }, { "NL", 21 },
            { "PL", 23 }, { "PT", 23 }, { "RO", 19 }, { "SE", 25 }, { "SI", 22 }, { "SK", 20 }
        };

        private int m_Language;
        private string m_Response;
        private string m_ErrorMessage = String.Empty;
        private XmlElement m_AnalysisResult;

        public void SetLanguage(int language, out int outLanguage)
        {
            m_Language = language;
            outLanguage = m_Language;
        }

        public void SetXMLInvoice(string xmlInvoice, out int returnValue)
        {
            m_Response = null;
            m_AnalysisResult = null;
            XmlDocument invoice = new XmlDocument();
            try
            {
                invoice.LoadXml(xmlInvoice);
            }
            catch (XmlException ex)
            {
                m_ErrorMessage = "The invoice is not well-formed XML: " + ex.Message;
                throw new COMException(m_ErrorMessage);
            }

            if (invoice.DocumentElement.Name == "EngineServiceHealthCheckFile")
            {
                m_Response = invoice.DocumentElement.OuterXml;
            }
            else
            {
                m_Response = Analyse(invoice).OuterXml;
            }
            returnValue = 0;
        }

        public void GetXMLResponse(out string response, out int result)
        {
            if (m_Response == null)
            {
                m_ErrorMessage = "No invoice has been set";
                throw new COMException(m_ErrorMessage);
            }
            response = m_Response;
            result = 0;
        }

        public void GetErrorMessage(out string errorMessage)
        {
            errorMessage = m_ErrorMessage;
        }

        // The own VAT code of the analysed line: country and rate, e.g. "NL21" or "DE0".
        public void GetOwnVATCode(int ownVatCodeId, out string ownVatCode)
        {
            ownVatCode = (m_AnalysisResult == null) ? null : Text(m_AnalysisResult, "Country") + Text(m_AnalysisResult, "VATRate");
        }

        public void GetReportingDocument(out string reportingDocument)
        {
            XmlNode node = (m_AnalysisResult == null) ? null : m_AnalysisResult.SelectSingleNode("ReportingDocument");
            reportingDocument = (node == null) ? null : node.OuterXml;
        }

        public void GetEngineVersion(out string engineVersion)
        {
            engineVersion = EngineVersion;
        }

        private XmlDocument Analyse(XmlDocument invoice)
        {
            XmlElement root = invoice.DocumentElement;
            XmlDocument response = new XmlDocument();
            XmlElement itemResponse = Add(response, "iVATEngineItemResponse", null);

            string customerCountry = Text(root, "Customer/Country");
            string supplierCountry = Text(root, "Supplier/Country");
            string country = First(Text(root, "Item/Conditions/CountryOperation"), Text(root, "Item/Conditions/ShipTo/CountryArrival"), customerCountry).ToUpperInvariant();

            if (country.Length == 0 || !StandardRates.ContainsKey(country))
            {
                XmlElement unknownFact = Add(itemResponse, "UnknownFact", null);
                Add(unknownFact, "Text", country.Length == 0
                    ? "The country of the transaction is unknown: give Customer/Country or the item's ShipTo/CountryArrival"
                    : "No VAT rate is known for country '" + country + "'");
                Add(itemResponse, "UsedEngineVersion", EngineVersion);
                return response;
            }

            bool reverseCharge = supplierCountry.Length > 0 && !String.Equals(supplierCountry, country, StringComparison.OrdinalIgnoreCase)
                && Text(root, "Customer/VATNumberCustomer/VATNumber").Length > 0;
            decimal rate = reverseCharge ? 0 : StandardRates[country];
            string rateText = rate.ToString(CultureInfo.InvariantCulture);

            m_AnalysisResult = Add(itemResponse, "AnalysisResult", null);
            Add(m_AnalysisResult, "VATRate", rateText);
            Add(m_AnalysisResult, "VATRateType", reverseCharge ? "ReverseCharge" : "Standard");
            Add(m_AnalysisResult, "Country", country);
            Add(m_AnalysisResult, "iVATTransactionID", Text(root, "InvoiceProperties/InvoiceNumber"));
            if (reverseCharge)
            {
                XmlElement mentioning = Add(m_AnalysisResult, "Mentioning", null);
                Add(mentioning, "Country", country);
                Add(mentioning, "Text", "VAT reverse charged: the customer " + Text(root, "Customer/Name") + " accounts for the VAT in " + country);
            }

            XmlElement reporting = Add(m_AnalysisResult, "ReportingDocument", null);
            Add(reporting, "TransactionDate", First(Text(root, "Item/Conditions/DateTransaction"), Text(root, "InvoiceProperties/InvoiceDate")));
            XmlElement invoiceProperties = Add(reporting, "InvoiceProperties", null);
            Add(invoiceProperties, "InvoiceNumber", Text(root, "InvoiceProperties/InvoiceNumber"));
            Add(invoiceProperties, "DocumentType", Text(root, "InvoiceProperties/DocumentType"));
            Add(reporting, "SupplierCountry", supplierCountry);
            Add(reporting, "CustomerCountry", customerCountry);
            Add(reporting, "Country", country);
            Add(reporting, "VATRate", rateText);
            decimal amount;
            if (Decimal.TryParse(Text(root, "Item/Properties/Amounts/TotalAmountExclVAT"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
            {
                Add(reporting, "TotalAmountExclVAT", amount.ToString("0.00", CultureInfo.InvariantCulture));
                Add(reporting, "VATAmount", Math.Round(amount * rate / 100, 2).ToString("0.00", CultureInfo.InvariantCulture));
            }

            Add(itemResponse, "UsedEngineVersion", EngineVersion);
            return response;
        }

        private static XmlElement Add(XmlNode parent, string name, string text)
        {
            XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement element = document.CreateElement(name);
            if (text != null)
            {
                element.InnerText = text;
            }
            parent.AppendChild(element);
            return element;
        }

        private static string Text(XmlNode node, string path)
        {
            XmlNode found = node.SelectSingleNode(path);
            return (found == null) ? String.Empty : found.InnerText.Trim();
        }

        private static string First(params string[] values)
        {
            foreach (string value in values)
            {
                if (value.Length > 0)
                {
                    return value;
                }
            }
            return String.Empty;
        }
    }
}
