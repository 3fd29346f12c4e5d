using System.Globalization;
using System.Runtime.InteropServices;

namespace Galmelia.Engine.Invoice.Interfaces
{
    /// <summary>
    /// Exposed to COM; keep the Guid and member order unchanged for existing COM clients.
    /// </summary>
    [Guid("DBE0E8C4-1C61-41f3-B6A4-4E2F353D3D06")]
    [ComVisible(true)]
    public interface IInvoicePdfGenerator
    {
        int PrintHi(string name);

        void SetTranslationFile(string filePath);

        /// <summary>
        /// Draws an invoice based on a regular iVAT invoice xml, using a layout xml definition
        /// </summary>
        byte[] DrawPdf(string invoiceXml, string isoLanguageName, CultureInfo uiCulture, string invoiceLayoutXml, string imageRootFolder, bool attachInvoiceXml);                
    }
}
