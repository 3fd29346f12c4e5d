/*
 * Describes a company: its name, application mode, optional links to an original company, expert
 * and invoice, an invoice layout in XML, a tenant GUID and a VAT number. It also holds seven
 * collections of related records, each of which refers back to the company.
 */
using System;
using System.Collections.Generic;

namespace Galmelia.EntityModels.iVATProfiles
{
    public class Company
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so a new Company can have items added to it
        /// without a null check.
        /// </summary>
        public Company()
        {
            this.AllowedIPAddresses = new HashSet<AllowedIPAddress>();
            this.CompanyInvoiceNumbers = new HashSet<CompanyInvoiceNumber>();
            this.CompanyMentionings = new HashSet<CompanyMentioning>();
            this.Invoices = new HashSet<Invoice>();
            this.Profiles = new HashSet<Profile>();
            this.RegisteredReferenceCodes = new HashSet<RegisteredReferenceCode>();
            this.Users = new HashSet<User>();
        }

        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public int ApplicationMode { get; set; }
        /// <summary>
        /// The Nullable fields in this block may have no value, unlike the required integer
        /// CompanyID and ApplicationMode.
        /// </summary>
        public Nullable<int> OriginalCompID { get; set; }
        public Nullable<int> Expert { get; set; }
        public Nullable<int> OriginalInvoiceID { get; set; }
        public string InvoiceLayoutXml { get; set; }
        public Nullable<System.Guid> TenantGUID { get; set; }
        public string VATNumber { get; set; }
        public virtual ICollection<AllowedIPAddress> AllowedIPAddresses { get; set; }
        public virtual ICollection<CompanyInvoiceNumber> CompanyInvoiceNumbers { get; set; }
        public virtual ICollection<CompanyMentioning> CompanyMentionings { get; set; }
        public virtual ICollection<Invoice> Invoices { get; set; }
        public virtual ICollection<Profile> Profiles { get; set; }
        public virtual ICollection<RegisteredReferenceCode> RegisteredReferenceCodes { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
