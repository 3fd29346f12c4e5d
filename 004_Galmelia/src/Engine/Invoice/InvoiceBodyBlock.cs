/*
 * Turns an invoice XML document into rows of InvoiceLineData and passes them, in display order, to
 * a body formatter, then calls its OutputData. The distinct VAT rates are collected first. For
 * each rate the matching items are emitted, followed by an optional disconto row, a VAT rate total
 * row and an optional second-currency row. Then come the transaction date, the reference number,
 * the mentionings grouped by country and text, the additional and user mentionings, the car
 * properties, the Belgian export declaration and the invoice totals. Missing or unparsable XML
 * values become empty strings or the sentinel -1 through the private read helpers.
 */
using System;
using System.Collections.Generic;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Engine.Invoice.Enums;
using Galmelia.Engine.Invoice.Interfaces;
using System.Xml;
using Galmelia.Common;

namespace Galmelia.Engine.Invoice
{
    /// <summary>
    /// Used through IInvoiceBlock.Draw, which only accepts an IInvoiceBodyFormatter. The
    /// constructor only stores its inputs, so all XML reading happens during Draw.
    /// </summary>
    public class InvoiceBodyBlock : IInvoiceBlock
    {
        /// <summary>
        /// Document that every XPath query in this class runs against; it must have an iVATInvoice
        /// root for the absolute queries to match.
        /// </summary>
        private XmlDocument m_InvoiceXmlDocument;
        /// <summary>
        /// Supplies the invoice language, the translation file used for the labels and the UI
        /// culture used to format numbers and dates.
        /// </summary>
        private InvoiceGenerationSettings m_InvoiceGenerationSettings;
        /// <summary>
        /// Distinct VAT rates in order of first appearance among the items. The position of a rate
        /// in this list is also used to pick the matching AmountsSummary VATTotals node: rate i is
        /// paired with VATTotals node i-1.
        /// </summary>
        private List<double> m_VATRatesInInvoice;

        /// <summary>
        /// Stores the document and settings as given; nothing is read or validated here.
        /// </summary>
        public InvoiceBodyBlock(XmlDocument invoiceXmlDocument, InvoiceGenerationSettings settings)
        {
            m_InvoiceXmlDocument = invoiceXmlDocument;
            m_InvoiceGenerationSettings = settings;
            m_VATRatesInInvoice = new List<double>();
        }

        /// <summary>
        /// Builds every body row in one pass and finishes with formatter.OutputData, so the
        /// formatter receives rows strictly in the order of the AddInvoiceLineData calls below.
        /// </summary>
        private void Draw(IInvoiceBodyFormatter formatter)
        {
            // Must run before the VAT loop, because that loop iterates the list this call fills.
            ExtractAllVATRatesInInvoice();
            // Numbers item rows 1..N across all VAT groups in group order, not in document order.
            // For example, items with rates 21, 6, 21 are numbered 1 and 2 for the two 21% items
            // and 3 for the 6% item. After the loop it holds the total row count that
            // SortMentionings needs.
            int displayLineNrCounter = 0;
            // 1-based position of the current rate in m_VATRatesInInvoice, used to index VATTotals
            // with counter minus one.
            int currentVATRateLineNrCounter = 0;
            // One inner list per emitted item row, added even when empty, so the index follows the
            // row order; the lists are grouped after all items are emitted.
            List<List<MentioningsData>> allMentionings = new List<List<MentioningsData>>();
            List<List<MentioningsData>> allAdditionalMentionings = new List<List<MentioningsData>>();
            // Car property rows are collected here and emitted only after the mentionings, not
            // next to their items.
            List<InvoiceLineData> carPropertiesList = new List<InvoiceLineData>();

            // Global discount percentage; -1 when the element is missing or unparsable, so every
            // globalDisconto > 0 check below skips the disconto rows.
            Double globalDisconto = ReadDoubleValueFromXmlNode(m_InvoiceXmlDocument.DocumentElement, "//iVATInvoice/InvoiceProperties/Disconto");

            #region Currency 1 and Currency 2 get

            // Currency 1 falls back to EUR when the element is missing or empty.
            string invoiceCurrency1AsString = GetStringValueFromXmlNode(m_InvoiceXmlDocument.DocumentElement, "//iVATInvoice/InvoiceProperties/Currency1");
            Currency invoiceCurrency1;
            if (invoiceCurrency1AsString.Length > 0)
                invoiceCurrency1 = new Currency(invoiceCurrency1AsString);
            else
                invoiceCurrency1 = new Currency(CurrencyValue.cuEUR);

            formatter.SetCurrency(invoiceCurrency1);

            // Currency 2 is optional; a null value here is what suppresses all second-currency
            // rows and items further on.
            string invoiceCurrency2AsString = GetStringValueFromXmlNode(m_InvoiceXmlDocument.DocumentElement, "//iVATInvoice/InvoiceProperties/Currency2");
            Currency invoiceCurrency2 = null;
            if (invoiceCurrency2AsString.Length > 0)
                invoiceCurrency2 = new Currency(invoiceCurrency2AsString);

            #endregion

            foreach (double vatRate in m_VATRatesInInvoice)
            {
                double vatRateValue = (double)vatRate;
                currentVATRateLineNrCounter++;
                //extract items on the current vatRate
                XmlNodeList itemNodesForVATRate = m_InvoiceXmlDocument.SelectNodes("//iVATInvoice/Item");
                foreach (XmlNode itemNode in itemNodesForVATRate)
                {
                    // Exact double equality holds because both sides come from
                    // ReadDoubleValueFromXmlNode, which rounds to two decimals in the same way.
                    if (vatRateValue == ReadDoubleValueFromXmlNode(itemNode, "./Properties/VATRate"))
                    {
                        #region Read Invoice Line Properties

                        // Incremented before use so the first emitted row is number 1; mentionings
                        // below reuse this value as their line number.
                        displayLineNrCounter++;
                        InvoiceLineData invoiceLine = new InvoiceLineData(InvoiceLineDataType.Item);

                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.LineNumber, displayLineNrCounter.ToString()));

                        // Number and Unit are joined by a space: "3" and "pcs" give "3 pcs", and a
                        // missing Unit leaves a trailing space, as in "3 ".
                        string quantity = GetStringValueFromXmlNode(itemNode, "./Properties/Number");
                        quantity += " " + GetStringValueFromXmlNode(itemNode, "./Properties/Unit");
                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Quantity, quantity));

                        // The description is a classification prefix plus text. TaricCode is
                        // preferred and CPCCode is the fallback. ": " is appended only when a code
                        // exists, so TaricCode "8703" with Description "Car" gives "8703: Car",
                        // and with no code just "Car".
                        string taricClassification = string.Empty;
                        if (!string.IsNullOrEmpty(GetStringValueFromXmlNode(itemNode, "./Properties/TaricCode")))
                        {
                            taricClassification = GetStringValueFromXmlNode(itemNode, "./Properties/TaricCode");
                        }
                        else
                        {
                            taricClassification = GetStringValueFromXmlNode(itemNode, "./Properties/CPCCode");
                        }

                        if (!string.IsNullOrEmpty(taricClassification))
                        {
                            taricClassification += ": ";
                        }

                        // The LanguageID attribute is expected to equal GetLanguageID() plus one.
                        // This text is used only when Description is empty.
                        string internationalDescription = GetStringValueFromXmlNode(itemNode, string.Format("./Properties/InternationalDescription[@LanguageID={0}]", m_InvoiceGenerationSettings.InvoiceLanguage.GetLanguageID() + 1));
                        string description = GetStringValueFromXmlNode(itemNode, "./Properties/Description");
                        if (string.IsNullOrEmpty(description))
                        {
                            taricClassification += internationalDescription;
                        }
                        else
                        {
                            taricClassification += description;
                        }

                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Description, taricClassification));

                        // All per-line amounts come from the currency 1 Amounts block.
                        // FormatDoubleValue returns an empty string for unparsable text, so a
                        // missing price shows blank rather than -1.
                        string price = GetStringValueFromXmlNode(itemNode, "./Properties/Amounts[@CurrencyNumber='1']/UnitPriceExclVAT");
                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Price, FormatDoubleValue(price, 2)));

                        string reduction = GetStringValueFromXmlNode(itemNode, "./Properties/Amounts[@CurrencyNumber='1']/Reduction");
                        double reductionAsDouble;
                        // The Reduction cell is added only when a value is present and parses;
                        // otherwise the row has no Reduction item at all.
                        if (!string.IsNullOrEmpty(reduction) && Galmelia.Common.StringToDouble.TryParse(reduction, out reductionAsDouble))
                            invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Reduction, FormatDoubleValue(reduction, 2)));

                        string vatRateAsString = GetStringValueFromXmlNode(itemNode, "./Properties/VATRate");
                        // The per-line rate uses one decimal, for example 21 becomes "21.0" with a
                        // period decimal separator; the separator follows UICulture.
                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.VATRate, FormatDoubleValue(vatRateAsString, 1)));

                        string vatAmountExclVATAsString = GetStringValueFromXmlNode(itemNode, "./Properties/Amounts[@CurrencyNumber='1']/TotalAmountExclVAT");
                        // Both this cell and the Total cell below read TotalAmountExclVAT, and the
                        // VATAmount cell is given an empty string.
                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.VATAmountExclVAT, FormatDoubleValue(vatAmountExclVATAsString, 2)));

                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.VATAmount, string.Empty));

                        string totalAsString = GetStringValueFromXmlNode(itemNode, "./Properties/Amounts[@CurrencyNumber='1']/TotalAmountExclVAT");
                        invoiceLine.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Total, FormatDoubleValue(totalAsString, 2)));

                        // The item row is emitted at once, while its mentionings and car
                        // properties are only collected for later sections.
                        formatter.AddInvoiceLineData(invoiceLine);

                        #endregion

                        #region Mentionings

                        XmlNodeList mentioningNodesForItem = itemNode.SelectNodes("./Mentioning");
                        List<MentioningsData> mentioningsForInvoiceLine = new List<MentioningsData>();

                        // At most the first three Mentioning nodes per item are considered; the
                        // loop stops early when there are fewer.
                        for (int mentionigIndex = 0; mentionigIndex < 3; mentionigIndex++)
                        {
                            if (mentioningNodesForItem.Count <= mentionigIndex)
                                break;

                            XmlNode mentioningNode = mentioningNodesForItem[mentionigIndex];

                            Country mentioningCountry = GetMentioningsCountry(mentioningNode);

                            // A mentioning is dropped when its Country attribute is missing or
                            // invalid (no-country) or when the node has no text.
                            if (mentioningCountry.Value != CountryValue.laNoCountry && mentioningNode.InnerText != string.Empty)
                            {
                                // Double line breaks are collapsed in one non-overlapping pass, so
                                // "a\r\n\r\nb" becomes "a\r\nb", while three consecutive breaks
                                // still leave two.
                                string mentioningText = mentioningNode.SelectSingleNode("./Text").InnerText.Replace("\r\n\r\n", "\r\n");
                                MentioningsData mentioningsData = new MentioningsData(mentioningCountry, displayLineNrCounter, mentioningText);
                                mentioningsForInvoiceLine.Add(mentioningsData);
                            }
                        }

                        allMentionings.Add(mentioningsForInvoiceLine);

                        #endregion

                        #region Additional Mentionings

                        XmlNodeList additionalMentioningNodesForItem = itemNode.SelectNodes("./AdditionalMentioning");
                        List<MentioningsData> additionalMentioningsForInvoiceLine = new List<MentioningsData>();

                        // Same limit of three per item as for mentionings, but these carry no
                        // country and their text is kept unchanged.
                        for (int mentionigIndex = 0; mentionigIndex < 3; mentionigIndex++)
                        {
                            if (additionalMentioningNodesForItem.Count <= mentionigIndex)
                                break;

                            XmlNode mentioningNode = additionalMentioningNodesForItem[mentionigIndex];

                            // A fixed no-country value; GroupAdditionalMentionings groups by text
                            // only, so the country is not used for these.
                            Country mentioningCountry = new Country(CountryValue.laNoCountry);

                            if (mentioningNode.InnerText != string.Empty)
                            {
                                MentioningsData mentioningsData = new MentioningsData(mentioningCountry, displayLineNrCounter, mentioningNode.SelectSingleNode("./Text").InnerText);
                                additionalMentioningsForInvoiceLine.Add(mentioningsData);
                            }
                        }

                        allAdditionalMentionings.Add(additionalMentioningsForInvoiceLine);

                        #endregion

                        #region Vehicle properties - CarProperties

                        XmlNode carPropertiesNode = itemNode.SelectSingleNode("./Properties/VehicleProperties/CarProperties");

                        // A car row is built only when CarProperties exists and has children.
                        // Every field except RegistrationPlate is added even when empty; the plate
                        // is added only when non-empty.
                        if (carPropertiesNode != null && carPropertiesNode.HasChildNodes)
                        {
                            InvoiceLineData carProperties = new InvoiceLineData(InvoiceLineDataType.CarProperties);

                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesBrand, GetStringValueFromXmlNode(carPropertiesNode, "./Brand")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesType, GetStringValueFromXmlNode(carPropertiesNode, "./Type")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesCylinderContent, GetStringValueFromXmlNode(carPropertiesNode, "./CylinderContent")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesEnginePower, GetStringValueFromXmlNode(carPropertiesNode, "./EnginePower")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesBodyworkNumber, GetStringValueFromXmlNode(carPropertiesNode, "./BodyworkNumber")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesChassisNumber, GetStringValueFromXmlNode(carPropertiesNode, "./ChassisNumber")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesKilometersDriven, GetStringValueFromXmlNode(carPropertiesNode, "./KilometersDriven")));
                            carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesRegistrationYear, GetStringValueFromXmlNode(carPropertiesNode, "./RegistrationYear")));

                            string registrationPlate = GetStringValueFromXmlNode(carPropertiesNode, "./RegistrationPlate");
                            if (!string.IsNullOrEmpty(registrationPlate))
                                carProperties.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.CarPropertiesRegistrationPlate, registrationPlate));

                            carPropertiesList.Add(carProperties);
                        }

                        #endregion
                    }
                }

                #region Disconto

                // Emitted once per VAT group, after that group's items, whenever a positive global
                // discount exists.
                if (globalDisconto > 0)
                {
                    InvoiceLineData disconto = new InvoiceLineData(InvoiceLineDataType.Disconto);
                    disconto.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.DiscontoPercentage, FormatDoubleValue(globalDisconto.ToString(), 2)));
                    // The VATTotals nodes are assumed to be in the same order as
                    // m_VATRatesInInvoice; the Count check only keeps the index in range, and
                    // without a matching node the row carries just the percentage.
                    XmlNodeList allAmountVATTotals = m_InvoiceXmlDocument.SelectNodes("//iVATInvoice/AmountsSummary[@CurrencyNumber='1']/VATTotals");
                    if (allAmountVATTotals.Count >= currentVATRateLineNrCounter)
                    {
                        double amount = ReadDoubleValueFromXmlNode(allAmountVATTotals.Item(currentVATRateLineNrCounter - 1), "./AmountDisconto");
                        if (amount > 0)
                        {
                            // The amount is shown negated by prefixing "-" to the raw text before
                            // formatting: "12.50" becomes "-12.50". This runs only when the parsed
                            // amount is positive, so no double minus can appear.
                            string auxStr = "-" + GetStringValueFromXmlNode(allAmountVATTotals.Item(currentVATRateLineNrCounter - 1), "./AmountDisconto");
                            disconto.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.DiscontoAmount, FormatDoubleValue(auxStr, 2)));
                        }
                    }
                    formatter.AddInvoiceLineData(disconto);
                }

                #endregion

                #region VAT Rate Total

                InvoiceLineData invoiceLineVATRateTotal = new InvoiceLineData(InvoiceLineDataType.VATRateTotal);
                // The rate in the total row uses two decimals, unlike the one decimal on item
                // rows; the list element at counter-1 is the current vatRate itself.
                InvoiceLineDataItem vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRate, FormatDoubleValue(m_VATRatesInInvoice[currentVATRateLineNrCounter - 1].ToString(), 2));
                invoiceLineVATRateTotal.Add(vatRateTotalLine);

                XmlNodeList allVATRateTotals = m_InvoiceXmlDocument.SelectNodes("//iVATInvoice/AmountsSummary[@CurrencyNumber='1']/VATTotals");
                if (allVATRateTotals.Count >= currentVATRateLineNrCounter)
                {
                    vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRateTotalsAmountExclVAT, FormatDoubleValue(GetStringValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountExclVAT"), 2));
                    invoiceLineVATRateTotal.Add(vatRateTotalLine);

                    vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRateTotalsAmountVAT, FormatDoubleValue(GetStringValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountVAT"), 2));
                    invoiceLineVATRateTotal.Add(vatRateTotalLine);

                    // The inclusive total is the sum of the two rounded values, for example 100.00
                    // + 21.00 = 121.00. A missing field reads as -1 and is added into the sum.
                    double vatRateTotalAmountInclVAT = ReadDoubleValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountExclVAT") + ReadDoubleValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountVAT");
                    vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRateTotalsTotalAmount, FormatDoubleValue(vatRateTotalAmountInclVAT, 2));
                    invoiceLineVATRateTotal.Add(vatRateTotalLine);
                }

                formatter.AddInvoiceLineData(invoiceLineVATRateTotal);

                #endregion

                #region VAT Rate Currency 2

                // The second-currency row carries only the exclusive and VAT amounts for the same
                // VATTotals position, with no inclusive total.
                if (invoiceCurrency2 != null)
                {
                    InvoiceLineData invoiceLineVATRateTotalCurrency2 = new InvoiceLineData(InvoiceLineDataType.VATRateTotalCurrency2);
                    invoiceLineVATRateTotalCurrency2.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Currency2, invoiceCurrency2.GetCurrencyText()));

                    allVATRateTotals = m_InvoiceXmlDocument.SelectNodes("//iVATInvoice/AmountsSummary[@CurrencyNumber='2']/VATTotals");
                    if (allVATRateTotals.Count >= currentVATRateLineNrCounter)
                    {
                        vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRateTotalsAmountExclVAT, FormatDoubleValue(GetStringValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountExclVAT"), 2));
                        invoiceLineVATRateTotalCurrency2.Add(vatRateTotalLine);

                        vatRateTotalLine = new InvoiceLineDataItem(InvoiceLineDataItemType.VATRateTotalsAmountVAT, FormatDoubleValue(GetStringValueFromXmlNode(allVATRateTotals.Item(currentVATRateLineNrCounter - 1), "./AmountVAT"), 2));
                        invoiceLineVATRateTotalCurrency2.Add(vatRateTotalLine);
                    }

                    formatter.AddInvoiceLineData(invoiceLineVATRateTotalCurrency2);
                }

                #endregion
            }

            #region Invoice Totals

            // Only the first item is used: its DateTransaction produces the single transaction
            // date row, and the later iterations do nothing.
            XmlNodeList fullListOfItems = m_InvoiceXmlDocument.SelectNodes("/iVATInvoice/Item");
            for (int itemIndex = 0; itemIndex < fullListOfItems.Count; itemIndex++)
            {
                #region Transaction Date
                XmlNode itemNode = fullListOfItems[itemIndex];
                if (itemIndex == 0)
                {
                    string transactionDate = this.GetStringValueFromXmlNode(itemNode, "./Conditions/DateTransaction");

                    if (transactionDate != string.Empty)
                    {
                        DateTime readDate;
                        // The date is parsed with the current thread culture and reformatted as a
                        // short date ("d") in UICulture; if parsing fails the label is still
                        // emitted with an empty date.
                        if (DateTime.TryParse(transactionDate, out readDate))
                            transactionDate = readDate.ToString("d", m_InvoiceGenerationSettings.UICulture);
                        else
                            transactionDate = string.Empty;

                        InvoiceLineData lineTransactionDate = new InvoiceLineData(InvoiceLineDataType.TransactionDate);
                        XmlNode documentTypeNode = m_InvoiceXmlDocument.SelectSingleNode("/iVATInvoice/InvoiceProperties/DocumentType");

                        // A missing or non-integer DocumentType is treated as 0.
                        int documentType = 0;
                        if (documentTypeNode != null)
                            if (!int.TryParse(documentTypeNode.InnerText, out documentType))
                                documentType = 0;

                        string dataType;
                        // Types 12 and 13 select the payment-date label and all other types select
                        // the other label; both are looked up by their Dutch key in the
                        // translation file.
                        if (documentType == 12 || documentType == 13)
                            dataType = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Datum van de betaling :", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                        else
                            dataType = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Datum van de handeling :", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);

                        InvoiceLineDataItem transactionDateLine = new InvoiceLineDataItem(InvoiceLineDataItemType.TransactionDate, dataType + " " + transactionDate);
                        lineTransactionDate.Add(transactionDateLine);
                        formatter.AddInvoiceLineData(lineTransactionDate);

                    }
                }
                #endregion
            }

            #endregion

            // The reference number row is always emitted, with an empty value when the element is
            // absent.
            XmlNode invoicePropertiesNode = m_InvoiceXmlDocument.SelectSingleNode("/iVATInvoice/InvoiceProperties");
            #region Reference Invoice Number
            string referenceInvoiceNumber = this.GetStringValueFromXmlNode(invoicePropertiesNode, "./ReferenceInvoiceNumber");

            InvoiceLineData lineReferenceInvoiceNumber = new InvoiceLineData(InvoiceLineDataType.ReferenceInvoiceNumber);
            lineReferenceInvoiceNumber.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.ReferenceInvoiceNumber, referenceInvoiceNumber));
            formatter.AddInvoiceLineData(lineReferenceInvoiceNumber);
            #endregion
            
            // The mentionings title is emitted once, just before the first country group that has
            // entries.
            bool titleMentioningsAdded = false;
            Dictionary<CountryValue, Dictionary<string, List<int>>> mentioningsGroupedByCountry = new Dictionary<CountryValue, Dictionary<string, List<int>>>();
            // Produces country → mentioning text → list of line numbers; the country order then
            // follows Dictionary enumeration.
            GroupMentionings(allMentionings, mentioningsGroupedByCountry);
            foreach (KeyValuePair<CountryValue, Dictionary<string, List<int>>> mentioningsForAllLinesForCountry in mentioningsGroupedByCountry)
            {
                // Inverts the text map into label → texts, where the label is empty for a text on
                // every line or names the lines otherwise; displayLineNrCounter is the total row
                // count.
                SortedDictionary<string, List<string>> sortedMentioningsForAllLinesForCountry = SortMentionings(mentioningsForAllLinesForCountry.Value, displayLineNrCounter);
                if (!titleMentioningsAdded && sortedMentioningsForAllLinesForCountry.Count > 0)
                {
                    string mentioningTitle = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Vermeldingen", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    InvoiceLineData lineMentioningTitle = new InvoiceLineData(InvoiceLineDataType.Mentionings);
                    lineMentioningTitle.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.MentioningTitle, mentioningTitle));
                    formatter.AddInvoiceLineData(lineMentioningTitle);
                    titleMentioningsAdded = true;
                }

                foreach (KeyValuePair<string, List<string>> item in sortedMentioningsForAllLinesForCountry)
                {
                    Country mentioningsForCountry = new Country(mentioningsForAllLinesForCountry.Key);
                    foreach (string mentioningText in item.Value)
                    {
                        InvoiceLineData lineMentionings = new InvoiceLineData(InvoiceLineDataType.Mentionings);
                        // Each text becomes its own row carrying the country ISO code, the line
                        // label and the text.
                        lineMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.MentioningCountry, mentioningsForCountry.GetISOCode()));
                        lineMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.MentioningInvoiceLineText, item.Key));
                        lineMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.MentioningText, mentioningText));
                        formatter.AddInvoiceLineData(lineMentionings);
                    }
                }
            }

            // Additional mentionings are grouped by text alone and use the same labels from
            // SortMentionings.
            Dictionary<string, List<int>> additionalMentioningsGroupedByText = new Dictionary<string, List<int>>();
            GroupAdditionalMentionings(allAdditionalMentionings, additionalMentioningsGroupedByText);
            SortedDictionary<string, List<string>> sortedMentioningsForAllLinesForADAFormula = SortMentionings(additionalMentioningsGroupedByText, displayLineNrCounter);
            // The additional title is emitted only when at least one additional mentioning exists.
            if (sortedMentioningsForAllLinesForADAFormula.Count > 0)
            {
                string additionalMentioningTitle = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Extra vermeldingen", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                InvoiceLineData lineAdditionalMentioningTitle = new InvoiceLineData(InvoiceLineDataType.AdditionalMentionings);
                lineAdditionalMentioningTitle.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.AdditionalMentioningTitle, additionalMentioningTitle));
                formatter.AddInvoiceLineData(lineAdditionalMentioningTitle);
            }

            foreach (KeyValuePair<string, List<string>> item in sortedMentioningsForAllLinesForADAFormula)
            {
                foreach (string additionalMentioningText in item.Value)
                {
                    InvoiceLineData lineAdditionalMentionings = new InvoiceLineData(InvoiceLineDataType.AdditionalMentionings);
                    lineAdditionalMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.AdditionalMentioningInvoiceLineText, item.Key));
                    lineAdditionalMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.AdditionalMentioningText, additionalMentioningText));
                    formatter.AddInvoiceLineData(lineAdditionalMentionings);
                }
            }


            #region User Mentionings

            // Only a UserDocumentMentioning element without attributes is selected; the
            // attribute-bearing elements feed the export declaration below. Its text is split on
            // '|', and each piece, including any empty piece, becomes a row.
            XmlNode userMentioningsNode = m_InvoiceXmlDocument.SelectSingleNode("/iVATInvoice/UserDocumentMentioning[count(@*) = 0]");

            if(userMentioningsNode != null)
            {
                string[] userMentionings = GetStringValueFromXmlNode(userMentioningsNode, ".").Split('|');

                foreach (string userMentioning in userMentionings)
                {
                    InvoiceLineData lineUserMentionings = new InvoiceLineData(InvoiceLineDataType.UserMentionings);
                    lineUserMentionings.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.UserMentioningText, userMentioning));
                    formatter.AddInvoiceLineData(lineUserMentionings);
                }
            }

            #endregion

            #region CarProperties

            // Car rows are emitted in the order their items were numbered.
            if (carPropertiesList.Count > 0)
            {
                foreach (InvoiceLineData carProperties in carPropertiesList)
                {
                    formatter.AddInvoiceLineData(carProperties);
                }
            }

            #endregion

            #region Export Belgium attributes to be displayed in the export declaration

            // Selects the attributes whose value starts with "BEExportDecl_". The attribute value
            // names the field, and the text of the element that owns it supplies the displayed
            // value.
            XmlNodeList auxNodesList = m_InvoiceXmlDocument.SelectNodes("/iVATInvoice/UserDocumentMentioning/@*[starts-with(., 'BEExportDecl_')]");
            bool beExportDeclLineNeedsToBeDisplayed = false;
            InvoiceLineData lineBEExportDecl = new InvoiceLineData(InvoiceLineDataType.BEExportStamp);
            foreach (XmlNode auxNode in auxNodesList)
            {
                XmlAttribute xmlAttr = auxNode as XmlAttribute;

                // Matching is exact and case-insensitive; other values with the prefix add no
                // item.
                if (0 == string.Compare(xmlAttr.Value, "BEExportDecl_Place", StringComparison.OrdinalIgnoreCase))
                {
                    lineBEExportDecl.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.BEExportStampPlace, xmlAttr.OwnerElement.InnerText));
                }
                else if (0 == string.Compare(xmlAttr.Value, "BEExportDecl_Number", StringComparison.OrdinalIgnoreCase))
                {
                    lineBEExportDecl.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.BEExportStampNumber, xmlAttr.OwnerElement.InnerText));
                }
                else if (0 == string.Compare(xmlAttr.Value, "BEExportDecl_Date", StringComparison.OrdinalIgnoreCase))
                {
                    lineBEExportDecl.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.BEExportStampDate, xmlAttr.OwnerElement.InnerText));
                }
                else if (0 == string.Compare(xmlAttr.Value, "BEExportDecl_CompanyName", StringComparison.OrdinalIgnoreCase))
                {
                    lineBEExportDecl.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.BEExportStampCompanyName, xmlAttr.OwnerElement.InnerText));
                }
                else if (0 == string.Compare(xmlAttr.Value, "BEExportDecl_LicenceNumber", StringComparison.OrdinalIgnoreCase))
                {
                    lineBEExportDecl.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.BEExportStampLicenceNumber, xmlAttr.OwnerElement.InnerText));
                }

                // Set for every attribute matched by the query, including those that added no
                // item, so the row can be emitted empty.
                beExportDeclLineNeedsToBeDisplayed = true;
            }

            if (beExportDeclLineNeedsToBeDisplayed)
            {
                formatter.AddInvoiceLineData(lineBEExportDecl);
            }
            #endregion

            #region Totals

            InvoiceLineData lineInvoiceTotals = new InvoiceLineData(InvoiceLineDataType.InvoiceTotal);
            XmlNode totalsNode = m_InvoiceXmlDocument.SelectSingleNode("//iVATInvoice/AmountsSummary[@CurrencyNumber='1']/Totals");
            double totalAmountInclVATDOUBLE = ReadDoubleValueFromXmlNode(totalsNode, "./TotalAmountInclVAT");
            double totalAmountVATDOUBLE = ReadDoubleValueFromXmlNode(totalsNode, "./TotalAmountVAT");
            // The exclusive total is derived rather than read, for example 121.00 - 21.00 =
            // 100.00. The VAT cell below formats the raw text, while the inclusive cell uses the
            // rounded double.
            double totalAmountExclVATDOUBLE = totalAmountInclVATDOUBLE - totalAmountVATDOUBLE;

            InvoiceLineDataItem invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsAmountExclVAT, FormatDoubleValue(totalAmountExclVATDOUBLE, 2));
            lineInvoiceTotals.Add(invoiceTotalsTotal);

            invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsAmountVAT, FormatDoubleValue(GetStringValueFromXmlNode(totalsNode, "./TotalAmountVAT"), 2));
            lineInvoiceTotals.Add(invoiceTotalsTotal);

            invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsTotalAmount, FormatDoubleValue(totalAmountInclVATDOUBLE, 2));
            lineInvoiceTotals.Add(invoiceTotalsTotal);

            #region Disconto
            // The cash amount is inclusive total minus discount, only when both are positive,
            // otherwise 0. For example, 121.00 - 2.42 = 118.58, with the discount shown as -2.42.
            if (globalDisconto > 0)
            {
                double discontoAmountDOUBLE = ReadDoubleValueFromXmlNode(totalsNode, "./TotalAmountDisconto");
                double ifPaymentInCash = 0;

                if (discontoAmountDOUBLE > 0 && totalAmountInclVATDOUBLE > 0)
                {
                    ifPaymentInCash = totalAmountInclVATDOUBLE - discontoAmountDOUBLE;
                }

                invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsDisconto, FormatDoubleValue(globalDisconto, 2));
                lineInvoiceTotals.Add(invoiceTotalsTotal);

                invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsTotalAmountDisconto, FormatDoubleValue(-discontoAmountDOUBLE, 2));
                lineInvoiceTotals.Add(invoiceTotalsTotal);

                invoiceTotalsTotal = new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsIfPaymentInCash, FormatDoubleValue(ifPaymentInCash, 2));
                lineInvoiceTotals.Add(invoiceTotalsTotal);

            }
            #endregion

            #region Currency 2

            // Mirrors the currency 1 totals from the CurrencyNumber 2 summary and prepends the
            // currency text item.
            if (invoiceCurrency2 != null)
            {
                XmlNode totalsNodeCurrency2 = m_InvoiceXmlDocument.SelectSingleNode("//iVATInvoice/AmountsSummary[@CurrencyNumber='2']/Totals");
                double totalAmountInclVATDOUBLECurrency2 = ReadDoubleValueFromXmlNode(totalsNodeCurrency2, "./TotalAmountInclVAT");
                double totalAmountVATDOUBLECurrency2 = ReadDoubleValueFromXmlNode(totalsNodeCurrency2, "./TotalAmountVAT");
                double totalAmountExclVATDOUBLECurrency2 = totalAmountInclVATDOUBLECurrency2 - totalAmountVATDOUBLECurrency2;
                lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.Currency2, invoiceCurrency2.GetCurrencyText()));
                lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsAmountExclVATCurrency2, FormatDoubleValue(totalAmountExclVATDOUBLECurrency2, 2)));
                lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsAmountVATCurrency2, FormatDoubleValue(GetStringValueFromXmlNode(totalsNodeCurrency2, "./TotalAmountVAT"), 2)));
                lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsTotalAmountCurrency2, FormatDoubleValue(totalAmountInclVATDOUBLECurrency2, 2)));

                // Uses the same global percentage test as currency 1 but reads this currency's
                // TotalAmountDisconto; the percentage itself is not repeated.
                if (globalDisconto > 0)
                {
                    double discontoAmountDOUBLECurrency2 = ReadDoubleValueFromXmlNode(totalsNodeCurrency2, "./TotalAmountDisconto");
                    lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsTotalAmountDiscontoCurrency2, FormatDoubleValue(-discontoAmountDOUBLECurrency2, 2)));

                    double ifPaymentInCash = 0;

                    if (discontoAmountDOUBLECurrency2 > 0 && totalAmountInclVATDOUBLECurrency2 > 0)
                    {
                        ifPaymentInCash = totalAmountInclVATDOUBLECurrency2 - discontoAmountDOUBLECurrency2;
                    }

                    lineInvoiceTotals.Add(new InvoiceLineDataItem(InvoiceLineDataItemType.InvoiceTotalsIfPaymentInCashCurrency2, FormatDoubleValue(ifPaymentInCash, 2)));
                }
            }

            

            #endregion

            // All totals for both currencies go out as a single row.
            formatter.AddInvoiceLineData(lineInvoiceTotals);

            #endregion

            // Called last, after every row has been added.
            formatter.OutputData();
        }

        /// <summary>
        /// Walks the rows in line order, so each line-number list is ascending. The same text on
        /// one item for one country adds that line number twice.
        /// </summary>
        private void GroupMentionings(List<List<MentioningsData>> allMentionings, Dictionary<CountryValue, Dictionary<string, List<int>>> groupedMentionings)
        {
            for (int i = 0; i < allMentionings.Count; i++)
            {
                List<MentioningsData> mentionings = allMentionings[i];
                for (int j = 0; j < mentionings.Count; j++)
                {
                    MentioningsData countryMentionings = mentionings[j];
                    Dictionary<string, List<int>> mentioningsTexts;
                    if (!groupedMentionings.TryGetValue(countryMentionings.MentioningCountry.Value, out mentioningsTexts))
                    {
                        mentioningsTexts = new Dictionary<string, List<int>>();
                        groupedMentionings.Add(countryMentionings.MentioningCountry.Value, mentioningsTexts);
                    }

                    List<int> lineNumbers;
                    if (mentioningsTexts.ContainsKey(countryMentionings.MentioningText))
                    {
                        mentioningsTexts.TryGetValue(countryMentionings.MentioningText, out lineNumbers);
                        lineNumbers.Add(countryMentionings.LineNumber);
                    }
                    else
                    {
                        lineNumbers = new List<int>();
                        lineNumbers.Add(countryMentionings.LineNumber);
                        mentioningsTexts.Add(countryMentionings.MentioningText, lineNumbers);
                    }
                }
            }
        }

        /// <summary>
        /// Builds text → line numbers in row order; the country in each entry is ignored.
        /// </summary>
        private void GroupAdditionalMentionings(List<List<MentioningsData>> allAdditionalMentionings, Dictionary<string, List<int>> groupedAdditionalMentionings)
        {
            for (int i = 0; i < allAdditionalMentionings.Count; i++)
            {
                List<MentioningsData> additionalMentionings = allAdditionalMentionings[i];
                for (int j = 0; j < additionalMentionings.Count; j++)
                {
                    MentioningsData additionalMentioningsData = additionalMentionings[j];
                    List<int> lineNumbers;
                    if (!groupedAdditionalMentionings.TryGetValue(additionalMentioningsData.MentioningText, out lineNumbers))
                    {
                        lineNumbers = new List<int>();
                        groupedAdditionalMentionings.Add(additionalMentioningsData.MentioningText, lineNumbers);
                    }
                    lineNumbers.Add(additionalMentioningsData.LineNumber);
                }
            }
        }

        /// <summary>
        /// Inverts text → lines into a SortedDictionary keyed by line label with the texts as
        /// values, so texts sharing the same set of lines end up under one label. The default
        /// string comparer orders the labels, so the empty label comes first and "… 10" sorts
        /// before "… 2".
        /// </summary>
        private SortedDictionary<string, List<string>> SortMentionings(Dictionary<string, List<int>> mentioningsForCountry, int invoiceLinesCount)
        {
            SortedDictionary<string, List<string>> sortedMentionings = new SortedDictionary<string, List<string>>();

            foreach (KeyValuePair<string, List<int>> item in mentioningsForCountry)
            {
                string mentioningText;

                // A text counts as applying to the whole invoice when its number of line entries
                // equals the row count; duplicated line numbers count toward that number.
                if (item.Value.Count == invoiceLinesCount)
                {
                    mentioningText = string.Empty;
                }
                else
                {
                    string lineNumbers = string.Empty;
                    for (int lineNumbersIndex = 0; lineNumbersIndex < item.Value.Count; lineNumbersIndex++)
                    {
                        if (lineNumbersIndex > 0)
                            lineNumbers += ", ";

                        lineNumbers += item.Value[lineNumbersIndex];
                    }

                    mentioningText = m_InvoiceGenerationSettings.InvoiceTranslationFile.GetStringFromDutchKeyText("Factuurlijn", m_InvoiceGenerationSettings.InvoiceLanguage.Value, false);
                    mentioningText = mentioningText + " " + lineNumbers;
                }

                if (sortedMentionings.ContainsKey(mentioningText))
                {
                    sortedMentionings[mentioningText].Add(item.Key);
                }
                else
                {
                    List<string> list = new List<string>();
                    list.Add(item.Key);
                    sortedMentionings.Add(mentioningText, list);
                }
            }

            return sortedMentionings;
        }

        /// <summary>
        /// Collects the distinct rates in the order of their first item; 0 is kept and negative
        /// values, including the -1 sentinel, are skipped.
        /// </summary>
        private void ExtractAllVATRatesInInvoice()
        {
            //Extract all the items from Invoice
            XmlNodeList itemNodes = m_InvoiceXmlDocument.SelectNodes("//iVATInvoice/Item");

            foreach (XmlNode itemNode in itemNodes)
            {
                double vatRateAsDouble = ReadDoubleValueFromXmlNode(itemNode, "./Properties/VATRate");
                // IndexOf compares values already rounded to two decimals, so 21.004 and 21 count
                // as the same rate.
                if (vatRateAsDouble >= 0 && m_VATRatesInInvoice.IndexOf(vatRateAsDouble) < 0)
                    m_VATRatesInInvoice.Add(vatRateAsDouble);
            }
        }

        #region Generic methods for reading values from the xml file and writing values to the data grids

        /// <summary>
        /// Parses the InnerXml of the selected node and rounds it to two decimals with Math.Round's
        /// default to-even midpoint rule. It returns -1 when the node is missing or the text does
        /// not parse, so a real value of -1 cannot be told apart from absence. itemNode must not be
        /// null, since it is dereferenced without a check.
        /// </summary>
        private double ReadDoubleValueFromXmlNode(XmlNode itemNode, string xPath)
        {
            XmlNode nodeForXPath = itemNode.SelectSingleNode(xPath);
            double doubleValue;
            if (nodeForXPath != null && Galmelia.Common.StringToDouble.TryParse(nodeForXPath.InnerXml, out doubleValue))
                return Math.Round(doubleValue, 2);
            return (double)-1.0;
        }

        /// <summary>
        /// Returns an empty string for a null input node or a query that selects nothing; otherwise
        /// it returns InnerText, which concatenates all descendant text.
        /// </summary>
        private string GetStringValueFromXmlNode(XmlNode xmlNode, string xPathQuery)
        {
            if (xmlNode != null)
            {
                XmlNode auxNodeForXPath = xmlNode.SelectSingleNode(xPathQuery);
                if (auxNodeForXPath != null)
                    return auxNodeForXPath.InnerText;
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns unparsable or empty text into an empty string instead of a number, which is how
        /// missing XML amounts appear blank.
        /// </summary>
        private string FormatDoubleValue(string doubleValueAsString, int precision)
        {
            double doubleValue;
            if (!Galmelia.Common.StringToDouble.TryParse(doubleValueAsString, out doubleValue))
                return string.Empty;

            return this.FormatDoubleValue(doubleValue, precision);
        }

        /// <summary>
        /// Pads the precision to two digits, so 2 gives the format string "N02", which formats like
        /// N2. For example, 1234.5 gives "1,234.50" in an English culture; group and decimal
        /// separators and the negative pattern follow UICulture.
        /// </summary>
        private string FormatDoubleValue(double doubleValue, int precision)
        {
            string precisionAsStr = precision.ToString();
            while (precisionAsStr.Length < 2)
                precisionAsStr = "0" + precisionAsStr;

            return doubleValue.ToString("N" + precisionAsStr, m_InvoiceGenerationSettings.UICulture);
        }

        /// <summary>
        /// A missing Country attribute, or a value the Country constructor rejects by throwing,
        /// gives no-country, which makes the caller drop that mentioning.
        /// </summary>
        private Country GetMentioningsCountry(XmlNode mentioningNode)
        {
            XmlAttribute mentioningCountryAttr = mentioningNode.Attributes["Country"];
            if (mentioningCountryAttr == null)
            {
                return new Country(CountryValue.laNoCountry);
            }

            try
            {
                Country mentioningCountry = new Country(mentioningCountryAttr.Value);
                return mentioningCountry;
            }
            catch (Exception)
            {
                return new Country(CountryValue.laNoCountry);
            }
        }
        #endregion

        #region IInvoiceBlock Members

        /// <summary>
        /// Dispatches to the private overload only for an IInvoiceBodyFormatter; any other
        /// formatter, including null, throws ArgumentException.
        /// </summary>
        public void Draw(IInvoiceBlockFormatter formatter)
        {
            if (formatter is IInvoiceBodyFormatter)
                Draw(formatter as IInvoiceBodyFormatter);
            else
                throw new ArgumentException("Formatter is of wrong type. Expected to receive an IInvoiceBodyFormatter.", "formatter");
        }
        #endregion
    }
}
