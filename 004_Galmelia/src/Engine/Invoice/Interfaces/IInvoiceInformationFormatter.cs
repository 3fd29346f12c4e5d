/*
 * Receives the invoice date as a DateTime and the invoice number as a string.
 */
using System;

namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceInformationFormatter : IInvoiceBlockFormatter
    {
        void AddInvoiceDate(DateTime invoiceDate);
        void AddInvoiceNumber(string invoiceNumber);
    }
}
