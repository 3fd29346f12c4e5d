/*
 * An MSBuild task that loads the XML file FileName, sets the text of the first node matched by the
 * XPath in SearchXmlElement to SetValue, and saves the file in place.
 */
using Microsoft.Build.Utilities;
using System;
using System.Xml;

namespace Galmelia.Build
{
	public class XmlModifyTask : Task
	{
		private string m_FileName;

		private string m_SearchXmlElement;

		private string m_SetValue;

		public string FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
				m_FileName = value;
			}
		}

		public string SearchXmlElement
		{
			get
			{
				return m_SearchXmlElement;
			}
			set
			{
				m_SearchXmlElement = value;
			}
		}

		public string SetValue
		{
			get
			{
				return m_SetValue;
			}
			set
			{
				m_SetValue = value;
			}
		}

		public override bool Execute()
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched
			// while loading.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(m_FileName);
			XmlNode xmlNode = xmlDocument.SelectSingleNode(m_SearchXmlElement);
			if (xmlNode == null)
			{
				// A missing node fails the build with an exception rather than a false result, and
				// the file is left unsaved.
				throw new ArgumentException("Could not find a node for the xpath expression: " + m_SearchXmlElement);
			}
			// InnerText replaces every child of the node, child elements included, with a single
			// text node.
			xmlNode.InnerText = m_SetValue;
			xmlDocument.Save(m_FileName);
			return true;
		}
	}
}
