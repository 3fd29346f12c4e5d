using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// Represents the input health check file
    /// </summary>
    public class HealthCheckInputDocument: IInputDocument
    {

        private XmlDocument m_XmlDocument = null;
        private IEngineInputPreProcessor[] m_PreProcessors;
        
        public HealthCheckInputDocument(XmlDocument xml)
        {
            m_XmlDocument = xml;

            // An empty array, not null, so Prepare loops zero times when no preprocessors are
            // given.
            m_PreProcessors = new IEngineInputPreProcessor[0];
        }

        public HealthCheckInputDocument(XmlDocument xml, IEngineInputPreProcessor[] engineInputPreProcessors)
            : this(xml)
        {
            m_PreProcessors = engineInputPreProcessors;
        }

        /// <summary>
        /// Validates base input document
        /// </summary>
        public bool Validate()
        {
            // Health check input is never rejected.
            return true;
        }

        /// <summary>
        /// Get validation error message
        /// </summary>
        public string GetValidationErrorMessage()
        {
            return string.Empty;
        }

        /// <summary>
        /// Prepares base input document for analysation by executing preprocessors
        /// </summary>
        public void Prepare()
        {
            for (int i = 0; i < m_PreProcessors.Length; i++)
            {
                m_PreProcessors[i].Execute(m_XmlDocument);
            }
        }

        /// <summary>
        /// Gets xml document
        /// </summary>
        public XmlDocument XmlDocument
        {
            get
            {
                return m_XmlDocument;
            }
        }
    }
}
