/*
 * Supplier formatter that mirrors the primary-address members of ICustomerFormatter. It uses
 * AddSupplierName in place of AddCustomerName and adds AddTaxNumber, and it has no second-address
 * members.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface ISupplierFormatter : IInvoiceBlockFormatter
    {
        void AddSupplierName(string supplierName);
        void AddContactName(string contactName);
        void AddStreetAndNumber(string streetAndNumber);
        void AddZip(string zip); 
        void AddCity(string city);
        void AddCountry(Galmelia.Core.Country country);
        void AddVATNumber(string vatNumber);
        void AddTaxNumber(string taxNumber);
    }
}
