/*
 * Groups the items of one invoice line under a line type. The items stay in the order in which Add
 * was called.
 */
using System.Collections.Generic;
using Galmelia.Engine.Invoice.Enums;

namespace Galmelia.Engine.Invoice
{
    public class InvoiceLineData 
    {
        private InvoiceLineDataType m_LineType;
        private List<InvoiceLineDataItem> m_Items;

        public InvoiceLineData(InvoiceLineDataType lineType)
        {
            m_LineType = lineType;
            m_Items = new List<InvoiceLineDataItem>();
        }

        public InvoiceLineDataType LineType
        {
            get { return m_LineType; }
        }

        /// <summary>
        /// Returns the live list, so callers can change it directly as well as through Add.
        /// </summary>
        public List<InvoiceLineDataItem> Items
        {
            get { return m_Items; }
        }

        public void Add(InvoiceLineDataItem item)
        {
            m_Items.Add(item);
        }
    }
}
