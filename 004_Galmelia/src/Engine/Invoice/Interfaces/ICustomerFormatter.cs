/*
 * Customer-block formatter that receives the fields one at a time: a primary address with contact
 * name, and a second set of name, address, country and VAT number. Output comes from the inherited
 * OutputData.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface ICustomerFormatter : IInvoiceBlockFormatter
    {
        void AddCustomerName(string customerName);
        void AddContactName(string contactName);
        void AddStreetAndNumber(string streetAndNumber);
        void AddZip(string zip);
        void AddCity(string city);
        void AddCountry(Galmelia.Core.Country country);
        void AddVATNumber(string vatNumber);
        void AddSecondCustomerName(string customerName);
        void AddSecondStreetAndNumber(string streetAndNumber);
        /// <summary>
        /// Unlike the primary address, the second address passes zip and city as one combined
        /// string, through a parameter named zip.
        /// </summary>
        void AddSecondZipAndCity(string zip);
        void AddSecondCountry(Galmelia.Core.Country country);
        void AddSecondVATNumber(string vatNumber);
    }
}
