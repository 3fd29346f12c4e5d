/*
 * No access modifier is given, so this title formatter is internal to its assembly.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    interface IInvoiceTitleFormatter : IInvoiceBlockFormatter
    {
        void SetTitle(string title);
    }
}
