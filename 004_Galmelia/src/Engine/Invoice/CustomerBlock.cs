/*
 * Reads the customer section of an invoice XML document and passes it, field by field, to a
 * customer formatter. The constructor loads the customer node into an Entity. Draw pushes the
 * name, address, country and VAT data into the formatter, then calls OutputData last so the
 * formatter renders from everything it received. Second-party fields are sent only when the chosen
 * VAT number is of the fiscal-representative type.
 */
using System;
using System.Xml;
using Galmelia.Engine.Invoice.Interfaces;
using Galmelia.Engine.Persons;
using Galmelia.Core.Enums;
using Galmelia.Core;

namespace Galmelia.Engine.Invoice
{
    public class CustomerBlock : IInvoiceBlock
    {
        private Entity m_Customer = null;
        
        public CustomerBlock(XmlDocument invoiceXmlDocument)
        {
            if (invoiceXmlDocument == null)
            {
                throw new ArgumentNullException("invoiceXmlDocument", "No invoice data found");
            }
            
            // The path is absolute, so the document element must be iVATInvoice; a missing node
            // throws instead of producing an empty block.
            XmlNode customerNode = invoiceXmlDocument.SelectSingleNode("/iVATInvoice/Customer");

            if (customerNode == null)
            {
                throw new ArgumentException("No customer data was found in the invoice xml", "invoiceXmlDocument");
            }
            m_Customer = new Entity();
            m_Customer.SetXml(customerNode.OuterXml);
        }

        #region IInvoiceBlock Members

        /// <summary>
        /// Every Add call stores a value in the formatter, so the order of these calls does not
        /// matter, as long as they all come before OutputData.
        /// </summary>
        public void Draw(ICustomerFormatter formatter)
        {
            // Write the data out at this point regardless whether fiscal representative exists or not
            formatter.AddCustomerName(m_Customer.PersonName);
            formatter.AddContactName(m_Customer.ContactPerson);
            formatter.AddStreetAndNumber(m_Customer.StreetAndNumber);
            formatter.AddZip(m_Customer.Zip);
            formatter.AddCity(m_Customer.City);
            formatter.AddCountry(m_Customer.HomeCountry);

            // When no info matches the chosen VAT number, no VAT number or representative data is
            // sent, and the formatter keeps its defaults.
            VATNumberInfo ownVATNumberInfo = m_Customer.GetVATNumberInfo(m_Customer.ChosenVATNumber.Value);

            if (ownVATNumberInfo != null)
            {
                formatter.AddVATNumber(ownVATNumberInfo.VATRegistrationNumber.VATNrValue);

                // Determine whether fiscal representative exists
                if (ownVATNumberInfo.VATNumberType.Value() == VATNumberTypeValue.btFiscalRepresentative)
                {
                    formatter.AddSecondCustomerName(ownVATNumberInfo.Name);
                    formatter.AddSecondStreetAndNumber(ownVATNumberInfo.Address1);
                    formatter.AddSecondZipAndCity(ownVATNumberInfo.Address2);
                    formatter.AddSecondCountry(ownVATNumberInfo.Country);
                    formatter.AddSecondVATNumber(ownVATNumberInfo.TaxNumber);
                }
            }

            // Must come after all Add calls, since the formatter draws only from the values it
            // stored.
            formatter.OutputData();

        }

        public void Draw(IInvoiceBlockFormatter formatter)
        {
            // A null formatter fails this type test too, so it raises the same ArgumentException.
            if (formatter is ICustomerFormatter)
            {
                Draw(formatter as ICustomerFormatter);
            }
            else
            {
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an ICustomerFormatter.", "formatter");
            }
        }


	
        #endregion

    }
}
