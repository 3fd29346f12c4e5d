using System;
using System.Linq;
using System.Xml;
using iVATEngineService;
using Xunit;

namespace Galmelia.Tests.EngineService
{
    [Collection("EngineSettings")]
    public class EngineInputTests
    {
        private static XmlDocument Input(string inner)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<iVATEngineInput>" + inner + "</iVATEngineInput>");
            return document;
        }

        // "100:20,253" gives two items: code 100 with a total of 20, and code 253 without amount.
        private static XmlDocument Items(string items)
        {
            return Input(String.Concat(items.Split(',').Select(item => item.Split(':')).Select(parts =>
                "<Item><Properties><ItemClassificationCode>" + parts[0] + "</ItemClassificationCode>" +
                (parts.Length > 1 ? "<Amounts><TotalAmountExclVAT>" + parts[1] + "</TotalAmountExclVAT></Amounts>" : "") +
                "</Properties></Item>")));
        }

        private static string Codes(XmlDocument document)
        {
            return String.Join(",", document.SelectNodes("//ItemClassificationCode").Cast<XmlNode>().Select(n => n.InnerText));
        }

        [Theory]
        [InlineData("false", "k1", "", true)]
        [InlineData("true", "", "", true)]
        [InlineData("true", "k1", "<SandboxKey>k1</SandboxKey>", true)]
        [InlineData("true", "k1", "<SandboxKey>K1</SandboxKey>", false)]
        [InlineData("true", "k1", "", false)]
        public void SandboxKeyIsCheckedOnlyWhenSwitchedOnWithAKey(string check, string key, string inner, bool valid)
        {
            EngineSettings.Set("CheckSandBoxKey", check);
            EngineSettings.Set("SandBoxKey", key);
            Assert.Equal(valid, new SandboxKeyInputValidator().Validate(Input(inner)));
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("100,", false)]
        [InlineData("100,253", true)]
        public void EveryItemNeedsAClassificationCode(string codes, bool valid)
        {
            XmlDocument document = codes.Length == 0 ? Input("") : Items(codes);
            Assert.Equal(valid, new ItemClassificationInputValidator().Validate(document));
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("1.0", false)]
        [InlineData("-1", false)]
        [InlineData("29", false)]
        [InlineData("28", true)]
        public void DocumentTypeIsANumberFrom0To28(string documentType, bool valid)
        {
            string inner = documentType == null ? "" : "<InvoiceProperties><DocumentType>" + documentType + "</DocumentType></InvoiceProperties>";
            Assert.Equal(valid, new DocumentTypeInputValidator().Validate(Input(inner)));
        }

        [Theory]
        [InlineData("206,150", "100,150")]
        [InlineData("206,211", "206,211")]
        public void TransportBecomesGoodsWhenGoodsArePresent(string before, string after)
        {
            XmlDocument document = Items(before);
            new CombineTransportServicesAndGoodsPreProcessor().Execute(document);
            Assert.Equal(after, Codes(document));
        }

        [Theory]
        [InlineData("100:10,253:20", "253,253")]
        [InlineData("100:20,253:20", "100,100")]
        [InlineData("253:20", "253")]
        public void RepairAndGoodsTakeTheCodeOfTheHigherTotal(string before, string after)
        {
            XmlDocument document = Items(before);
            new CombineRepairServicesAndGoods().Execute(document);
            Assert.Equal(after, Codes(document));
        }

        [Theory]
        [InlineData("100,274", "110,110")]
        [InlineData("110,253", "110,110")]
        [InlineData("253", "253")]
        public void GoodsAndInstallationBecomeInstallation(string before, string after)
        {
            XmlDocument document = Items(before);
            new CombineGoodsAndInstallation().Execute(document);
            Assert.Equal(after, Codes(document));
        }

        // Prepare splits extended codes, then runs the preprocessors in the factory's order: 206
        // becomes 100 first and so takes part in the 100 versus 253 merge.
        [Fact]
        public void PrepareSplitsExtendedCodesAndRunsThePreprocessorsInOrder()
        {
            XmlDocument document = Items("150712,206:30,253:20");
            new DocumentsFactory(document).CreateInputDocument().Prepare();
            Assert.Equal("150,100,100", Codes(document));
            Assert.Equal("7", document.SelectSingleNode("//Item[1]/Properties/AdditionalProperties/PropertiesPerCountry/VATRateCode").InnerText);
            Assert.Equal("12", document.SelectSingleNode("//Item[1]/Properties/DeductibleVAT").InnerText);
        }

        // An item that already holds the elements keeps one of each, filled from its code.
        [Fact]
        public void PrepareFillsTheItemsOwnVATRateCodeAndDeductibleVAT()
        {
            XmlDocument document = Input("<Item><Properties><ItemClassificationCode>150712</ItemClassificationCode><DeductibleVAT>0</DeductibleVAT>" +
                "<AdditionalProperties><PropertiesPerCountry><VATRateCode>3</VATRateCode></PropertiesPerCountry></AdditionalProperties></Properties></Item>");
            new DocumentsFactory(document).CreateInputDocument().Prepare();
            Assert.Equal("7", document.SelectSingleNode("//VATRateCode").InnerText);
            Assert.Equal(1, document.SelectNodes("//VATRateCode").Count);
            Assert.Equal("12", document.SelectSingleNode("//DeductibleVAT").InnerText);
            Assert.Equal(1, document.SelectNodes("//DeductibleVAT").Count);
        }

        [Fact]
        public void ResultWithoutTheReportingDocumentKeepsItForLaterReads()
        {
            EngineItemAnalysisResponse response = new EngineItemAnalysisResponse(
                "<iVATEngineItemResponse><AnalysisResult><VATRate>21</VATRate><ReportingDocument><VATRate>21</VATRate></ReportingDocument></AnalysisResult></iVATEngineItemResponse>");
            Assert.DoesNotContain("ReportingDocument", response.GetEngineResultAsXml(false));
            Assert.Contains("ReportingDocument", response.GetEngineResultAsXml());
            Assert.Contains("VATRate", response.GetReportingDocument());
        }

        // The transport format: delivery conditions give the Incoterm (left out without them) and
        // leave the customer's effective use as it was sent.
        [Theory]
        [InlineData("<DELIVERYCONDITIONS>DAP</DELIVERYCONDITIONS>", "DAP")]
        [InlineData("", null)]
        public void TransportFormatDeliveryConditionsGiveTheIncoterm(string deliveryConditions, string incoterm)
        {
            string fields = "INVOICEDATE DOCUMENTTYPE DATETRANSACTION CUSTOMERID CUSTOMERNAME CUSTOMERCOUNTRY CUSTOMERSPECIALTYPE VATNUMBERCUSTOMER CUSTOMERVATNUMBERTYPE " +
                "CUSTOMERCOUNTRYCHOSENVATNUMBER SUPPLIERID SUPPLIERNAME SUPPLIERCOUNTRY SUPPLIERSPECIALTYPE SUPPLIERVATNUMBER SUPPLIERCOUNTRYCHOSENVATNUMBER SUPPLIERNUMBERTYPE";
            XmlDocument request = new XmlDocument();
            request.LoadXml("<FDT xmlns=\"http://sap.com/fdt/transport\"><INPUT>" + String.Concat(fields.Split(' ').Select(f => "<" + f + ">1</" + f + ">")) +
                "<CUSTOMERHASEFFECTIVEUSE>1</CUSTOMERHASEFFECTIVEUSE>" + deliveryConditions + "</INPUT></FDT>");
            ConversionType type;
            XmlDocument converted = new DocumentConvertor().ConvertInputDoc(request, out type);
            Assert.Equal("1", converted.SelectSingleNode("//Conditions/CustomerHasEffectiveUse").InnerText);
            Assert.Equal(incoterm, converted.SelectSingleNode("//Conditions/Incoterm")?.InnerText);
        }
    }
}
