/*
 * An invoice belonging to a company. It records its supplier and customer by ID, name, code and
 * chosen VAT number, and its totals for taxable basis, VAT and amount. It also carries the invoice
 * as XML and as PDF bytes, with custom data and an optional export time stamp. It owns collections
 * of invoice lines and XML GUID records.
 */
using System;
using System.Collections.Generic;

namespace Galmelia.EntityModels.iVATProfiles
{
    public class Invoice
    {
        /// <summary>
        /// Both collections start empty, so a new invoice can receive lines and GUIDs without a
        /// null check.
        /// </summary>
        public Invoice()
        {
            this.InvoiceLines = new HashSet<InvoiceLine>();
            this.XmlInvoiceGUIDS = new HashSet<XmlInvoiceGUID>();
        }

        public int InvoiceID { get; set; }
        public int CompanyID { get; set; }
        public string InvoiceNumber { get; set; }
        public int DocumentType { get; set; }
        public System.DateTime DateCreated { get; set; }
        public int SupplierID { get; set; }
        public string SupplierName { get; set; }
        public string SupplierChosenVATNumber { get; set; }
        /// <summary>
        /// The customer reference is Nullable, unlike SupplierID, which always holds a value.
        /// </summary>
        public Nullable<int> CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string CustomerChosenVATNumber { get; set; }
        public double TotalTaxableBasis { get; set; }
        public double TotalVAT { get; set; }
        public double TotalAmount { get; set; }
        public string InvoiceXml { get; set; }
        /// <summary>
        /// The PDF is kept as a raw byte array.
        /// </summary>
        public byte[] InvoicePdf { get; set; }
        public string ReferenceInvoiceNumber { get; set; }
        public string CustomInvoiceData { get; set; }
        public string SupplierCode { get; set; }
        public string CustomerCode { get; set; }
        public Nullable<System.DateTime> ExportTimeStamp { get; set; }
        public virtual Company Company { get; set; }
        public virtual ICollection<InvoiceLine> InvoiceLines { get; set; }
        public virtual ICollection<XmlInvoiceGUID> XmlInvoiceGUIDS { get; set; }
    }
}
