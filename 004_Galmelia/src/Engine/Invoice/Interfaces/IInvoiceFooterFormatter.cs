/*
 * Footer formatter with a separate setter for each bank or contact detail. Every setter takes a
 * plain string, and OutputData is inherited from IInvoiceBlockFormatter.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceFooterFormatter : IInvoiceBlockFormatter
    {
        void SetBancAccount(string bancAccount);
        void SetIban(string iban);
        void SetBic(string bic);        
        void SetPhone(string phone);
        void SetFax(string fax);
        void SetRegisterOfCommerce(string registerOfCommerce);
        void SetEMail(string email);
    }
}
