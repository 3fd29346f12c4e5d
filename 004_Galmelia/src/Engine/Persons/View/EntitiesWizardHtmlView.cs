/*
 * Builds the HTML for one step of the entities wizard, shown in a modal popup. Each AskQuestion
 * overload builds an HtmlTable with three kinds of row: a title row with a page counter, a row for
 * the answer (either a country multi-select or a set of radio buttons), and a row of Previous,
 * Next and Stop buttons. The buttons' onclick scripts call client-side wizard functions and write
 * answers into _entitiesWizardState. The finished table is rendered to a string and kept in
 * m_ViewHtml. GetHtml returns that string, so AskQuestion must run first, and each later call
 * replaces the earlier HTML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Threading;
using Galmelia.Engine.Persons.Interfaces;
using Galmelia.Engine.Persons.View.Interfaces;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Galmelia.Core;

namespace Galmelia.Engine.Persons.View
{
    public class EntitiesWizardHtmlView : IEntitiesWizardView
    {
        /// <summary>
        /// Supplies the translated caption for the Stop button, which is the only text read from
        /// it.
        /// </summary>
        private IEntitiesWizardTranslations m_EntitiesWizardTranslations;
        /// <summary>
        /// Rendered HTML of the most recent AskQuestion call; it stays null until one has run.
        /// </summary>
        private string m_ViewHtml;

        public EntitiesWizardHtmlView(IEntitiesWizardTranslations entitiesWizardTranslations)
        {
            m_EntitiesWizardTranslations = entitiesWizardTranslations;
        }

        #region IEntitiesWizardView Members

        /// <summary>
        /// Builds the country step. The page number is fixed at 1, so the title ends in "(1/5)".
        /// Passing null as the previous script renders the Previous button disabled.
        /// </summary>
        public void AskQuestion(string question, List<Country> countries)
        {
            HtmlTable htmlTable = CreateModalPopupTable();
            AddTitleRows(htmlTable, question, 1);

            HtmlTableCell htmlCell = new HtmlTableCell();
            
            HtmlTableRow htmlRow = new HtmlTableRow();
            HtmlSelect countryList = CreateCountryListControl(countries);
            // The ID is set before the Next script is built because that script embeds the same
            // ID. If the two differ, GetSelectedEntitiesWizardCountry looks up a different
            // element.
            countryList.ID = "EntitiesWizard_CountryStep";
            htmlCell.Controls.Add(countryList);
            htmlRow.Cells.Add(htmlCell);                
            htmlTable.Rows.Add(htmlRow);

            // Next advances only when GetSelectedEntitiesWizardCountry returns a truthy value. The
            // trailing "return false" keeps the button click from doing anything further.
            AddNavigationControls(htmlTable,
                null,
                "if (GetSelectedEntitiesWizardCountry('" + countryList.ID + "')){EntitiesWizardNextStep();};return false;");

            m_ViewHtml = GetModalPopupTableAsString(htmlTable);
        }

        /// <summary>
        /// Builds a radio-button step. Previous first resets the step's answer in client state to
        /// -1 and then goes back. For example, category "Activity" yields
        /// "_entitiesWizardState.Activity = -1;EntitiesWizardPreviousStep();return false;".
        /// </summary>
        public void AskQuestion(int pageNumber, string question, List<EntitiesWizardByteOption> byteOptions, String category)
        {
            HtmlTable htmlTable = CreateModalPopupTable();
            AddTitleRows(htmlTable, question, pageNumber);

            HtmlTableCell htmlCell = new HtmlTableCell();
            HtmlTableRow htmlRow = new HtmlTableRow();
            // All options go into a single cell in list order. An empty list leaves the cell
            // empty.
            for (int i = 0; i < byteOptions.Count; i++)
            {
                AddRadioButton(htmlCell, byteOptions[i].Value, byteOptions[i].Title, byteOptions[i].StateKey);
            }
            htmlRow.Cells.Add(htmlCell);
            htmlTable.Rows.Add(htmlRow);

            AddNavigationControls(htmlTable,
                "_entitiesWizardState." + category + " = " + "-1" + ";EntitiesWizardPreviousStep();return false;",
                "EntitiesWizardNextStep();return false;");

            m_ViewHtml = GetModalPopupTableAsString(htmlTable);
        }

        #endregion

        /// <summary>
        /// The writer is flushed before its text is read, so that output still buffered in the
        /// HtmlTextWriter is included.
        /// </summary>
        private string GetModalPopupTableAsString(HtmlTable htmlTable)
        {
            TextWriter textWriter = new StringWriter();
            HtmlTextWriter htmlWriter = new HtmlTextWriter(textWriter);
            htmlTable.RenderControl(htmlWriter);
            htmlWriter.Flush();
            return textWriter.ToString();
        }

        private HtmlTable CreateModalPopupTable()
        {
            HtmlTable htmlTable = new HtmlTable();
            return htmlTable;
        }

        /// <summary>
        /// The page counter's denominator is always 5. For example, title "Type" with pageNumber 3
        /// gives "&lt;h3&gt;Type (3/5)&lt;/h3&gt;". The title is inserted as raw HTML.
        /// </summary>
        private void AddTitleRows(HtmlTable htmlTable, string title, int pageNumber)
        {
            HtmlTableRow htmlRow = new HtmlTableRow();
            HtmlTableCell htmlCell = new HtmlTableCell();            
            htmlCell.InnerHtml = "<h3>" + title + string.Format(" ({0}/5)", pageNumber) + "</h3>";
            htmlCell.Attributes.Add("class", "vatExpertModal__entities-wizard--title");
            htmlRow.Cells.Add(htmlCell);
            htmlTable.Rows.Add(htmlRow);
        }

        private void AddEmptyRow(HtmlTable htmlTable)
        {
            HtmlTableCell htmlCell = new HtmlTableCell();
            HtmlTableRow htmlRow = new HtmlTableRow();                       
            htmlCell.InnerHtml = "";
            htmlRow.Cells.Add(htmlCell);
            htmlTable.Rows.Add(htmlRow);
        }

        /// <summary>
        /// All three buttons share one cell, in the order Previous, Next, Stop. A null or empty
        /// previousButtonOnClick disables Previous instead of leaving it without a handler. Next
        /// always receives the given script.
        /// </summary>
        private void AddNavigationControls(HtmlTable htmlTable, string previousButtonOnClick, string nextButtonOnClick)
        {
            //The entire row
            HtmlTableCell htmlCell = new HtmlTableCell();
            HtmlTableRow htmlRow = new HtmlTableRow();

            //The button "Vorige"
            HtmlButton HtmlButtonBack = new HtmlButton();
            HtmlButtonBack.InnerHtml = "Previous";
            if (string.IsNullOrEmpty(previousButtonOnClick))
            {
                HtmlButtonBack.Attributes.Add("disabled", "true");
            }
            else
            {
                HtmlButtonBack.Attributes.Add("onclick", previousButtonOnClick);
            }
            HtmlButtonBack.Attributes.Add("class", "button button__app");
            htmlCell.Controls.Add(HtmlButtonBack);

            //The button "Volgende"
            HtmlButton HtmlButtonNext = new HtmlButton();
            HtmlButtonNext.InnerHtml = "Next";
            HtmlButtonNext.Attributes.Add("onclick", nextButtonOnClick);
            HtmlButtonNext.Attributes.Add("class", "button button__app");
            htmlCell.Controls.Add(HtmlButtonNext);

            //The button "Stop"
            HtmlButton HtmlButtonStop = this.CreateStopButton();
            HtmlButtonStop.Attributes.Add("class", "button button__app");
            htmlCell.Controls.Add(HtmlButtonStop);

            htmlRow.Cells.Add(htmlCell);
            htmlTable.Rows.Add(htmlRow);
        }

        /// <summary>
        /// Clicking the radio stores its value in the client state under stateProperty. For
        /// example, stateProperty "Size" with value 2 produces "_entitiesWizardState.Size = 2;".
        /// The caption follows the radio as raw HTML inside a span.
        /// </summary>
        private void AddRadioButton(HtmlTableCell htmlCell, int value, string caption, string stateProperty)
        {
            HtmlInputButton htmlButtonToAdd = new HtmlInputButton("radio");
            htmlButtonToAdd.ID = "EntitiesWizard";
            htmlButtonToAdd.Attributes.Add("onclick", string.Format("_entitiesWizardState.{0} = {1};", stateProperty, value));
            htmlCell.Controls.Add(htmlButtonToAdd);

            LiteralControl captionToAdd = new LiteralControl("<span>" + caption + "</span>");
            htmlCell.Controls.Add(captionToAdd);
        }

        /// <summary>
        /// The caption comes from the translations object. Clicking runs
        /// HideEntitiesWizardQuestion.
        /// </summary>
        private HtmlButton CreateStopButton()
        {
            HtmlButton HtmlButtonStop = new HtmlButton();
            HtmlButtonStop.InnerHtml = string.Format("{0}", m_EntitiesWizardTranslations.Stop);
            HtmlButtonStop.Attributes.Add("onclick", "HideEntitiesWizardQuestion();");
            return HtmlButtonStop;
        }

        //Adds the country selector to the VAT Expert questionaire
        private HtmlSelect CreateCountryListControl(List<Country> countries)
        {

            //ADDED FOR THE TRANSLATIONS
            TranslationFile Trans = WebFormTranslator.GetTranslationFileFromCache(System.Web.HttpContext.Current.Cache, ConfigurationManager.AppSettings.Get("WebFolder") + "TaalStrShared.txt", false);
            // The display language follows the current thread's UI culture, taken from its
            // two-letter ISO code.
            LanguageValue WebLanguage = IsoLanguageConverter.ConvertToGalmeliaLanguage(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);

            // A multi-select list that shows 10 rows at once. Each option displays the country
            // name in the web language and submits the country's ISO code.
            HtmlSelect countryListControl = new HtmlSelect();
            countryListControl.Multiple = true;
            countryListControl.Size = 10;
            foreach (Country actualCountry in countries)
            {
                countryListControl.Items.Add(new System.Web.UI.WebControls.ListItem(actualCountry.GetName(WebLanguage, Trans), actualCountry.GetISOCode()));
            }

            return countryListControl;

        }

        #region IEntitiesWizardView Members

        /// <summary>
        /// Returns the HTML from the latest AskQuestion call, or null if none has run.
        /// </summary>
        public string GetHtml()
        {
            return m_ViewHtml;
        }

        #endregion
    }
}
