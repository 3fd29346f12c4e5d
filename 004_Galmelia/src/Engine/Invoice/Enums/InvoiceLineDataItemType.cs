/*
 * Names each data item that an invoice line can carry: line values, VAT-rate totals, invoice
 * totals, mentionings, car properties and export-stamp fields. No member has an explicit value, so
 * values run from zero in declaration order. LineNumber is 0 and ReferenceInvoiceNumber is 51, and
 * inserting or reordering members shifts every later value.
 */
namespace Galmelia.Engine.Invoice.Enums
{
    public enum InvoiceLineDataItemType
    {
        LineNumber,
        Quantity, 
        Description,
        Price, 
        Reduction,  
        VATRate, 
        VATAmountExclVAT, 
        VATAmount,
        Total, 
        DiscontoPercentage, 
        DiscontoAmount,
        Currency2,
        VATRateTotalsPercentage,
        VATRateTotalsAmountExclVAT,
        VATRateTotalsAmountVAT,
        VATRateTotalsTotalAmount,
        InvoiceTotalsAmountExclVAT,
        InvoiceTotalsAmountVAT,
        InvoiceTotalsTotalAmount,
        InvoiceTotalsDisconto,
        InvoiceTotalsTotalAmountDisconto,
        InvoiceTotalsIfPaymentInCash,
        /// <summary>
        /// The Currency2 totals repeat the invoice totals above except InvoiceTotalsDisconto, which
        /// has no Currency2 counterpart.
        /// </summary>
        InvoiceTotalsAmountExclVATCurrency2,
        InvoiceTotalsAmountVATCurrency2,
        InvoiceTotalsTotalAmountCurrency2,
        InvoiceTotalsTotalAmountDiscontoCurrency2,
        InvoiceTotalsIfPaymentInCashCurrency2,
        TransactionDate,
        MentioningTitle,
        MentioningCountry,
        MentioningInvoiceLineText,
        MentioningText,
        AdditionalMentioningTitle,
        AdditionalMentioningInvoiceLineText,
        AdditionalMentioningText,
        UserMentioningText,
        CarPropertiesBrand,
        CarPropertiesType,
        CarPropertiesCylinderContent,
        CarPropertiesEnginePower,
        CarPropertiesBodyworkNumber,
        CarPropertiesChassisNumber,
        CarPropertiesKilometersDriven,
        CarPropertiesRegistrationYear,
        CarPropertiesRegistrationPlate,
        BEExportStampPlace,
        BEExportStampNumber,
        BEExportStampDate,
        BEExportStampCompanyName,
        LicenceNumber,
        /// <summary>
        /// This member sits after LicenceNumber rather than with the other BEExportStamp members.
        /// Its implicit value is therefore 50, while BEExportStampPlace to BEExportStampCompanyName
        /// run from 45 to 48.
        /// </summary>
        BEExportStampLicenceNumber,
        ReferenceInvoiceNumber
    }
}
