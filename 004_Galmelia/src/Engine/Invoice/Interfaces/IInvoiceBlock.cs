/*
 * An invoice block draws itself through whatever IInvoiceBlockFormatter is passed to Draw.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    public interface IInvoiceBlock
    {
        void Draw(IInvoiceBlockFormatter formatter);
    }
}
