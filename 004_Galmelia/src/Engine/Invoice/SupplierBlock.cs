using System;
using Galmelia.Engine.Invoice.Interfaces;
using System.Xml;
using Galmelia.Engine;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// This supplier block class is responsible for getting the
    /// values to put on the invoice out of the xml. And giving
    /// it to the InvoiceBlockFormatter.
    /// </summary>
    public class SupplierBlock : IInvoiceBlock
    {
        Persons.Entity m_Supplier;

        /// <summary>
        /// Create a supplier block based on the contents of the XML.
        /// </summary>
        /// <param name="invoiceXmlDocument"></param>
        public SupplierBlock(XmlDocument invoiceXmlDocument)
        {
            if (invoiceXmlDocument == null)
            {
                throw new ArgumentNullException("invoiceXmlDocument", "No invoice data found");
            }
            XmlDocument xmlDocument = invoiceXmlDocument;
            // Only the first Supplier node under the invoice root is used.
            XmlNode supplierXmlNode = xmlDocument.SelectSingleNode(@"/iVATInvoice/Supplier");

            if (supplierXmlNode == null)
            {
                throw new ArgumentException("No supplier data was found in the invoice xml", "invoiceXmlDocument");
            }
            m_Supplier = new Persons.Entity();
            // The supplier entity is built once here, and every Draw call reuses it.
            m_Supplier.SetXml(supplierXmlNode.OuterXml);
        }

        /// <summary>
        /// This Draw() method dispatches to a 
        /// Draw method with an exactly fitting parameter.
        /// </summary>
        /// <param name="formatter"></param>
        public void Draw(IInvoiceBlockFormatter formatter)
        {
            // Any formatter that is not an ISupplierFormatter is rejected, so a mismatched block
            // and formatter pair fails at once rather than drawing nothing.
            if (formatter is ISupplierFormatter)
            {
                Draw(formatter as ISupplierFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an ISupplierFormatter.", "formatter");
            }
        }

        /// <summary>
        /// This Draw() method can draw on a ISupplierFormatter.
        /// </summary>
        /// <param name="formatter"></param>
        private void Draw(ISupplierFormatter formatter)
        {
            // give the formatter everything it needs and let it do its thing
            formatter.AddSupplierName(m_Supplier.PersonName);
            formatter.AddContactName(m_Supplier.ContactPerson);
            formatter.AddStreetAndNumber(m_Supplier.StreetAndNumber);
            formatter.AddZip(m_Supplier.Zip);
            formatter.AddCity(m_Supplier.City);
            formatter.AddCountry(m_Supplier.HomeCountry);

            // ChosenVATNumber.Value is read without a check. When no VAT info is found, the VAT
            // and tax numbers are skipped and the formatter keeps its empty defaults.
            Persons.VATNumberInfo vatNumberInfo = m_Supplier.GetVATNumberInfo(m_Supplier.ChosenVATNumber.Value);
            if (vatNumberInfo != null)
            {
                formatter.AddVATNumber(vatNumberInfo.VATRegistrationNumber.VATNrValue);
                formatter.AddTaxNumber(vatNumberInfo.TaxNumber);
            }

            // do it
            formatter.OutputData();
        }
    }
}
