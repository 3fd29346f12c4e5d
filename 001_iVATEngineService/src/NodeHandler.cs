/*
 * Copies and sets text values in XML documents: Copy reads a node's text from the source and
 * writes it into a destination node that already exists, while Add creates any missing elements
 * along a path in the destination and then sets the text. Both documents and their namespace
 * managers are fixed at construction and shared by every call.
 */
using System;
using System.Linq;
using System.Xml;

namespace iVATEngineService
{
    public class NodeHandler
    {
        private XmlDocument sourceDoc;
        private XmlDocument destDoc;
        private XmlNamespaceManager sourceNSManager;
        private XmlNamespaceManager destNSManager;


        public NodeHandler(XmlDocument SourceDoc, XmlDocument DestDoc, XmlNamespaceManager SourceNSManager, XmlNamespaceManager DestNSManager)
        {
            sourceDoc = SourceDoc;
            sourceNSManager = SourceNSManager;
            destDoc = DestDoc;
            destNSManager = DestNSManager;
        }

        /// <summary>
        /// Name appears only in the exception message. With RemoveWhenEmpty set, a missing node no
        /// longer throws: an empty or missing source value deletes the destination node, and a
        /// missing destination makes the call do nothing.
        /// </summary>
        public void Copy(string Name, string SourceXPath, string DestXPath, bool RemoveWhenEmpty = false)
        {
            string value = "";

            XmlNode sourceNode;
            sourceNode = sourceDoc.SelectSingleNode(SourceXPath, sourceNSManager);
            if (sourceNode == null)
            {
                if (!RemoveWhenEmpty)
                {
                    throw new System.Exception("Conversion of " + Name + " failed");
                }
                else
                {
                    value = "";
                }
            }
            else
            {
                value = sourceNode.InnerText;
            }

            XmlNode destinationNode;
            destinationNode = destDoc.SelectSingleNode(DestXPath, destNSManager);
            if (destinationNode == null)
            {
                if (!RemoveWhenEmpty)
                {
                    throw new System.Exception("Conversion of " + Name + " failed");
                }
            }
            else
            {
                if (value == "")
                {
                    if (RemoveWhenEmpty)
                    {
                        // Removes the whole element, not only its text.
                        destinationNode.ParentNode.RemoveChild(destinationNode);
                        return;
                    }
                }

                destinationNode.InnerText = sourceNode.InnerText;
            }
        }


        private static XmlNode makeXPath(XmlDocument doc, string xpath)
        {
            return makeXPath(doc, doc, xpath);
        }

        /// <summary>
        /// For "/a/b" this finds or appends a under parent, recurses with "b", then with "", which
        /// returns b. Lookups use no namespace manager, so each step must be a plain element name.
        /// </summary>
        private static XmlNode makeXPath(XmlDocument doc, XmlNode parent, string xpath)
        {
            // grab the next node name in the xpath; or return parent if empty
            var parts = xpath.Trim('/').Split('/');
            var next = parts.First();

            if (string.IsNullOrEmpty(next)) return parent;
            // get or create the node for the name
            var node = parent.SelectSingleNode(next) ?? parent.AppendChild(doc.CreateElement(next));
            // rejoin the remainder of the array as an xpath expression and recurse
            var rest = string.Join("/", parts.Skip(1).ToArray());
            return makeXPath(doc, node, rest);
        }


        internal void Add(string XPath, string Value)
        {
            XmlNode node;

            // Elements missing from the path are created before the text is set on the last one.
            node = makeXPath(destDoc, XPath);

            node.InnerText = Value;
        }
    }
}
