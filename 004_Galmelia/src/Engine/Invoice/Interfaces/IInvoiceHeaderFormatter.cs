/*
 * Redeclares OutputData and so hides the inherited member; one public implementation satisfies
 * both.
 */
using Galmelia.Core;

namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceHeaderFormatter : IInvoiceBlockFormatter
    {
        void OutputData();
    }
}
