using System;
using System.Xml;

namespace iVATEngineService
{    
    /// <summary>
    /// Handles and holds the response of a health check
    /// </summary>
    public class HealthCheckResponseDocument : IResponseDocument
    {
        private XmlDocument m_XmlDocument = null;
        private string m_Exception = null;

        /// <summary>
        /// Gets xml document represented by this instance
        /// </summary>
        public XmlDocument XmlDocument
        {
            get
            {
                return m_XmlDocument;
            }
            set
            {
                m_XmlDocument = value;
            }
        }

        /// <summary>
        /// Gets response document
        /// </summary>
        /// <returns>Returns xml as a string</returns>
        public override String ToString()
        {
            // Once an exception is set, the normal document is ignored and only the exception
            // wrapper is returned.
            if (!String.IsNullOrEmpty(m_Exception))
            {
                return FormatExceptionResponse();
            }
            // Throws NullReferenceException if no XmlDocument was assigned and no exception was
            // added.
            return m_XmlDocument.InnerXml;
        }

        /// <summary>
        /// Format exception response
        /// </summary>
        private string FormatExceptionResponse()
        {
            XmlDocument formattedXmlDocument = new XmlDocument();

            XmlNode rootNode = formattedXmlDocument.CreateElement("EngineServiceHealthCheckFile");
            formattedXmlDocument.AppendChild(rootNode);
            XmlNode exceptionNode = formattedXmlDocument.CreateElement("Exception");
            rootNode.AppendChild(exceptionNode);
            exceptionNode.InnerText = m_Exception;

            return formattedXmlDocument.InnerXml;
        }

        /// <summary>
        /// Add engine exception
        /// </summary>
        /// <param name="exceptionMessage">exception message</param>
        public void AddEngineException(String exceptionMessage)
        {
            // Overwrites any earlier message; only the last exception is reported.
            m_Exception = exceptionMessage;
        }


    }
}
