/*
 * Base formatter contract holding OutputData, which every formatter interface shown here inherits.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceBlockFormatter
    {
        void OutputData();    }
}
