/*
 * Holds an error message and renders it through ToString as an EngineException XML fragment. The
 * class does not derive from System.Exception, so it cannot be thrown.
 */
using System.Xml;

namespace iVATEngineService
{
    /// <summary>
    /// iVATEngineException
    /// </summary>
    public class iVATEngineException
    {
        private string m_Message;
        /// <summary>
        /// iVATEngineException
        /// </summary>
        /// <param name="message"></param>
        public iVATEngineException(string message)
        {
          m_Message = message;
        }

        /// <summary>
        /// Message
        /// </summary>
        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {          
            XmlDocument tempDoc = new XmlDocument();
            XmlNode engineExceptionNode = tempDoc.CreateElement("EngineException");
            tempDoc.AppendChild(engineExceptionNode);
            // message.
            if (m_Message != null)
            {
                XmlNode messageNode = tempDoc.CreateElement("Message");
                messageNode.InnerText = m_Message;
                engineExceptionNode.AppendChild(messageNode);
            }
            return tempDoc.InnerXml;
        }
    }
}
