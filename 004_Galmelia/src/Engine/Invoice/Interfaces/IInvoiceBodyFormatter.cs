/*
 * Body formatter that receives InvoiceLineData entries one call at a time, plus the currency to
 * apply.
 */
using Galmelia.Core;

namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceBodyFormatter : IInvoiceBlockFormatter
    {
        void AddInvoiceLineData(InvoiceLineData invoiceLineData);
        void SetCurrency(Currency currency);
    }
}
