/*
 * Base for PDF block formatters: callers set the block's top coordinate and subclasses report the
 * height they drew.
 */
namespace Galmelia.Engine.Invoice.BaseClasses
{
    public abstract class InvoiceBlockPdfFormatter
    {
        protected float m_TopCoord;
        public float TopCoord
        {
            set { m_TopCoord = value; }
        }

        public abstract float GetBlockHeightDrawn();
    }
}
