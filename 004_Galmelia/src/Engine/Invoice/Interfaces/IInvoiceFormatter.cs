/*
 * Internal contract that hands the seven invoice blocks to a formatter. Every property is
 * write-only, so an implementer receives the blocks but callers cannot read them back through this
 * interface.
 */
namespace Galmelia.Engine.Invoice.Interfaces
{
    internal interface IInvoiceFormatter
    {
        InvoiceHeaderBlock InvoiceHeader { set; }
        InvoiceTitleBlock InvoiceTitle { set; }
        CustomerBlock Customer { set; }
        SupplierBlock Supplier { set; }
        InvoiceInformationBlock InvoiceInformation { set; }
        InvoiceBodyBlock InvoiceBody { set; }
        InvoiceFooterBlock InvoiceFooter { set; }
    }
}
