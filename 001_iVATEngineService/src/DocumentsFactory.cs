using System;
using System.Web;
using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// Represents a factory for creation of concrete document classes
    /// </summary>
    public class DocumentsFactory
    {

        private bool m_IsIvatEngineInputDocument;
        private XmlDocument m_XmlDocument;
        private bool m_IsEngineServiceHealthCheckFile;

        /// <summary>
        /// Initializes a new instance of DocumentFactory
        /// </summary>
        /// <param name="xmlDocument">Represents the input xml document</param>
        public DocumentsFactory(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                // The single-argument constructor takes a parameter name, so the text becomes
                // ParamName, not the message.
                throw new ArgumentNullException("No input xml document found");
            }

            m_XmlDocument = xmlDocument;

            // If there is a root node iVATEngineInput it is a valid 
            // iVATEngineInputDocument
            m_IsIvatEngineInputDocument = (xmlDocument.SelectSingleNode(@"/iVATEngineInput") != null);

            // If there is a root node EngineServiceHealthCheckFile it is a valid 
            // HealthCheckFile
            m_IsEngineServiceHealthCheckFile = (xmlDocument.SelectSingleNode(@"/EngineServiceHealthCheckFile") != null);
        }

        /// <summary>
        /// Create the correct engineinput document matching the xml input document recieved
        /// </summary>
        /// <returns>Either a IEngineInputDocument or a IEngineServiceHealthCheckFile</returns>
        public IInputDocument CreateInputDocument()
        {
            if (m_IsIvatEngineInputDocument)
            {
                // Validators run in this order; any failure is reported with that validator's
                // message.
                IEngineInputValidator[] engineInputValidators = new IEngineInputValidator[3];
                engineInputValidators[0] = new SandboxKeyInputValidator();
                engineInputValidators[1] = new ItemClassificationInputValidator();
                engineInputValidators[2] = new DocumentTypeInputValidator();

                // Order matters: transport 206 becomes 100 first, so it then takes part in the 100
                // versus 253 merge and the installation rules.
                IEngineInputPreProcessor[] engineInputPreProcessors = new IEngineInputPreProcessor[] {
                    new CombineTransportServicesAndGoodsPreProcessor(), 

                    // The item classification codes 253 and 100 
                    // are merged into the one with the highest total value
                    new CombineRepairServicesAndGoods(),

                    new CombineGoodsAndInstallation()
                };


                return new iVATEngineInputDocument(m_XmlDocument, engineInputValidators, engineInputPreProcessors);
            }

            // If one check matched, the other cannot, because a document has only one root;
            // iVATEngineInput is tried first.
            if (m_IsEngineServiceHealthCheckFile)
            {
                // Health check input gets no preprocessors.
                return new HealthCheckInputDocument(m_XmlDocument);
            }

            return null;
        }

        /// <summary>
        /// Create a response document
        /// </summary>
        /// <returns>Either a IEngineResponseDocument or a IEngineServiceHealthCheckResponse </returns>
        public IResponseDocument CreateResponseDocument()
        {
            if (m_IsIvatEngineInputDocument)
            {
                return new iVATEngineResponseDocument();
            }

            if (m_IsEngineServiceHealthCheckFile)
            {
                return new HealthCheckResponseDocument();
            }

            return null;
        }

		/// <summary>
        /// Create an input document operator
        /// </summary>
        /// <returns>Either a IEngineInputDocumentOperator IEngineServiceHealthCheckResponseOperator</returns>
        public IInputDocumentOperator CreateInputDocumentOperator()
        {
            if (m_IsIvatEngineInputDocument)
            {
                return new iVATEngineInputDocumentOperator();
            }

            if (m_IsEngineServiceHealthCheckFile)
            {
                return new HealthCheckInputDocumentOperator();
            }

            // Null when the root is unrecognised; AnalyseDocument returns before reaching this.
            return null;
        }
    }
}
