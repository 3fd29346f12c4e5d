using System.Globalization;

using iTextSharp.text.pdf;

using Galmelia.Globalization;

namespace Galmelia.Engine.Invoice {

    /// <summary>
    /// Used to contain settings for the Invoice pdf creation
    /// </summary>
    public class InvoiceGenerationSettings {

        #region public Properties

        /// <summary>
        /// Read through Value by the formatters, so it must be set before any block is drawn.
        /// </summary>
        public Language InvoiceLanguage { get; set; }

        /// <summary>
        /// Culture used to format dates on the pdf.
        /// </summary>
        public CultureInfo UICulture { get; set; }

        /// <summary>
        /// Must be set before drawing; every label and title lookup goes through it.
        /// </summary>
        public TranslationFile InvoiceTranslationFile { get; set; }

        /// <summary>
        /// Property used to help calculate available printing areas based on current top/left page margins.
        /// </summary>
        public float DocumentLeftMargin { get; set; }

        /// <summary>
        /// Used to set the coordinates for the draw functions for the Footer Draw Area.. 
        /// </summary>
        public float TopCoordinateFooter { get; set; }

        /// <summary>
        /// Shared by all formatters; blocks derive sized fonts from it instead of changing it.
        /// </summary>
        public BaseFont Font { get; set; }

        public float DocumentTopMargin { get; set; }

        public string ImageRootFolder { get; set; }

        #endregion

    }
}
