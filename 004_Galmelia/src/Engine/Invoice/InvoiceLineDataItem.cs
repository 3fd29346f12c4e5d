/*
 * Read-only pairing of an item type with its already formatted text. A default instance has a null
 * FormattedValue.
 */
using Galmelia.Engine.Invoice.Enums;

namespace Galmelia.Engine.Invoice
{
    public struct InvoiceLineDataItem
    {
        private InvoiceLineDataItemType m_DataItemType;
        private string m_FormattedValue;

        public InvoiceLineDataItem(InvoiceLineDataItemType invoiceLineDataItemType, string formattedValue)
        {
            m_DataItemType = invoiceLineDataItemType;
            m_FormattedValue = formattedValue;
        }

        public InvoiceLineDataItemType DataItemType
        {
            get { return m_DataItemType; }
        }

        public string FormattedValue
        {
            get { return m_FormattedValue; }
        }
    }
}
