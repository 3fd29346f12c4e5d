using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Galmelia.Core.Interfaces;

namespace Galmelia.Core {

    // http://www.ecb.int/stats/exchange/eurofxref/html/index.en.html
    // https://sdw.ecb.europa.eu/home.do
    /// <summary>
    /// Value object that represents a single item from Exchange Rate list returned from the ECB web service in XML format
    /// </summary>
    public class ExchangeRate : IAsXML {

        /// <summary>
        /// Not serialised; only currency, baseCurrency, Rate and InverseRate reach the XML.
        /// </summary>
        [XmlIgnore]
        public float dateStamp { get; set; }

        /// <summary>
        /// Maps the value of the ISO 4217 currency code
        /// </summary>
        [XmlElement("Currency")]
        public string currency { get; set; }

        /// <summary>
        /// Written as an attribute of the root element, while the other fields are written as child
        /// elements.
        /// </summary>
        [XmlAttribute("baseCurrency")]
        public string baseCurrency { get; set; }

        /// <summary>
        /// Maps the number of currency units for which the reference rate is quoted
        /// </summary>
        [XmlIgnore]
        public int amount { get; set; }

        /// <summary>
        /// Maps the reference rate for the currency
        /// </summary>
        [XmlElement("Rate")]
        public float exchRate { get; set; }

        [XmlIgnore]
        private float _inverseExchRate;

        /// <summary>
        /// Always computed from exchRate; a rate of 0 gives 0 instead of infinity. The empty setter
        /// exists only so XmlSerializer will emit the property. Example: a rate of 1.25 gives 0.8.
        /// </summary>
        [XmlElement("InverseRate")]
        public float inverseExchRate {
            get {
                if (exchRate == 0)
                    return 0;
                else
                    return 1 / exchRate;
            }
            set { }
        }

        /// <summary>
        /// Serialises this object to a string; by default without an XML declaration and without
        /// the xsi/xsd namespace declarations.
        /// </summary>
        public string ToXMLString(bool indent = false, bool omitXmlDeclaration = true, bool includeDefaultNamespaces = false) {
            XmlSerializer xSerial = new XmlSerializer(this.GetType());

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            if(includeDefaultNamespaces == false) {
                // Registering an empty prefix and namespace suppresses the default xmlns:xsi and
                // xmlns:xsd attributes.
                ns.Add(String.Empty, String.Empty);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = indent;
            settings.OmitXmlDeclaration = omitXmlDeclaration;

            using(StringWriter textWriter = new StringWriter()) {
                using(XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings)) {
                    xSerial.Serialize(xmlWriter, this, ns);
                    // The string is read before the XmlWriter is disposed; it is assumed the
                    // serializer has already written the full document by this point.
                    return textWriter.ToString();
                }
            }
        }

    }
}
