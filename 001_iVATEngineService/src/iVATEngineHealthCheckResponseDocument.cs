/*
 * Queries a COM engine for its version and renders that version, plus any recorded error, as an
 * XML health-check response. GetEngineVersion must run before ToString for a version to appear: it
 * creates the factory, asks it for an engine, reads the version and releases the engine, or on any
 * exception clears the version and records the error. ToString wraps both fragments in one root
 * element. Dispose, called directly or from the finalizer, releases the factory.
 */
using IvatServer;
using System;
using System.Text;
using System.Xml;

namespace iVATEngineService
{
    public class iVATEngineHealthCheckResponseDocument : IResponseDocument
    {
        private iVATEngineException m_EngineException;
        private ComIvatEngineFactoryClass m_EngineFactory;
        private bool m_Disposed = false;

        private string m_EngineVersion = string.Empty;

        public iVATEngineHealthCheckResponseDocument()
        {
            
        }

        ~iVATEngineHealthCheckResponseDocument()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The lock and m_Disposed flag let the factory be released only once, and
            // SuppressFinalize stops the finalizer from running after an explicit Dispose.
            lock (this)
            {
                if(!m_Disposed)
                {
                    if(m_EngineFactory != null && System.Runtime.InteropServices.Marshal.IsComObject(m_EngineFactory))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_EngineFactory);
                    }
                    m_EngineFactory = null;
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void GetEngineVersion()
        {
            try
            {
                m_EngineFactory = new ComIvatEngineFactoryClass();
                ComIvatEngine comIvatEngine;
                m_EngineFactory.CreateIvatEngine(out comIvatEngine);
                // The out parameter writes straight into the field that ToString reads.
                comIvatEngine.GetEngineVersion(out m_EngineVersion);
                if (System.Runtime.InteropServices.Marshal.IsComObject(comIvatEngine))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(comIvatEngine);
            }
            catch(Exception ex)
            {
                // With the version cleared, ToString omits the version element, so the response
                // carries only the exception XML.
                m_EngineVersion = string.Empty;
                AddEngineException("Error in GetEngineVersion: " + ex.Message);
            }
        }

        public void AddEngineException(string exceptionMessage)
        {
            // A null message is ignored, and a new message replaces any earlier recorded
            // exception.
            if (exceptionMessage != null)
                m_EngineException = new iVATEngineException(exceptionMessage);
        }

        public override string ToString()
        {
            XmlDocument xmlResponse = new XmlDocument();

            XmlNode xmlResponseNode = xmlResponse.CreateElement("iVATEngineHealthCheckResponse");
            xmlResponse.AppendChild(xmlResponseNode);

            StringBuilder xmlResponseBuilder = new StringBuilder();

            if(!string.IsNullOrWhiteSpace(m_EngineVersion))
            {   
                XmlDocument xmlEngineVersion = new XmlDocument();
                
                XmlNode xmlEngineVersionNode = xmlEngineVersion.CreateElement("iVATEngineVersion");
                xmlEngineVersion.AppendChild(xmlEngineVersionNode);
                // Setting InnerXml parses the version as markup, so a version of "1.2" yields
                // "<iVATEngineVersion>1.2</iVATEngineVersion>" from the InnerXml read on the next
                // line.
                xmlEngineVersionNode.InnerXml = m_EngineVersion;
                xmlResponseBuilder.Append(xmlEngineVersion.InnerXml);
            }

            if (m_EngineException != null)
            {
                xmlResponseBuilder.Append(m_EngineException.ToString());
            }

            // Setting InnerXml re-parses the joined fragments, so the exception's ToString output
            // must be well-formed XML for this to succeed.
            xmlResponseNode.InnerXml = xmlResponseBuilder.ToString();

            return xmlResponse.InnerXml;
        }
    }
}
