/*
 * Categories of invoice line data, numbered implicitly from Item at 0 to ReferenceInvoiceNumber at
 * 11.
 */
namespace Galmelia.Engine.Invoice.Enums
{
    public enum InvoiceLineDataType
    {
        Item,
        Disconto,
        VATRateTotal,
        VATRateTotalCurrency2,
        InvoiceTotal,
        TransactionDate,
        Mentionings,
        AdditionalMentionings,
        UserMentionings,
        CarProperties,
        BEExportStamp,
        ReferenceInvoiceNumber
    }
}
