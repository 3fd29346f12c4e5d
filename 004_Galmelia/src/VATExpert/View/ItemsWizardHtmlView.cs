/*
 * Builds the HTML for each step of an items wizard shown in a modal popup, using System.Web
 * HtmlControls rendered to a string. AskQuestion and ShowResult each start a new table, add a
 * title row, add a list row when asking a question, then add a navigation row. Each renders its
 * table and stores the markup in m_ViewHtml, which GetHtml returns. The buttons and list carry
 * inline JavaScript calls such as ItemsWizardNextStep, so the page decides what happens on click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galmelia.Engine.Items.View.Interfaces;

namespace VATExpert.View
{
    public class ItemsWizardHtmlView : IItemsWizardView
    {
        /// <summary>
        /// Holds the markup from the most recent AskQuestion or ShowResult call, and is null until
        /// one of them runs.
        /// </summary>
        private String m_ViewHtml;
        
        /// <summary>
        /// The question table has three rows in order: the title, a multi-select list of the
        /// options, and the Previous, Next and Stop buttons.
        /// </summary>
        public void AskQuestion(string question, List<string> options, bool PreviousButtonEnabled)
        {
            System.Web.UI.HtmlControls.HtmlTable htmlTable = CreateModalPopupTable();

            AddTitleRows(htmlTable, question, 1);

            System.Web.UI.HtmlControls.HtmlTableCell htmlCell = new System.Web.UI.HtmlControls.HtmlTableCell();
            System.Web.UI.HtmlControls.HtmlTableRow htmlRow = new System.Web.UI.HtmlControls.HtmlTableRow();

            System.Web.UI.HtmlControls.HtmlSelect listControl = CreateOptionsListControl(options);

            // Each question step gives its list this same fixed ID.
            listControl.ID = "EntitiesWizard_CountryStep";
            htmlCell.Controls.Add(listControl);
            htmlRow.Cells.Add(htmlCell);

            htmlTable.Rows.Add(htmlRow);


            if (PreviousButtonEnabled)
            {
                AddNavigationControls(htmlTable, "ItemsWizardPreviousStep();return false;", "ItemsWizardNextStep();return false;");
            }
            else
            {
                // Passing null as the Previous handler makes AddNavigationControls render that
                // button disabled and with no onclick.
                AddNavigationControls(htmlTable, null, "ItemsWizardNextStep();return false;");
            }
            m_ViewHtml = GetModalPopupTableAsString(htmlTable);
        }

        /// <summary>
        /// The result text becomes the title, with no list row. Previous is always enabled here,
        /// and Next runs HideEntitiesWizardQuestion, which is the same handler the Stop button
        /// uses.
        /// </summary>
        public void ShowResult(string ResultText)
        {
            System.Web.UI.HtmlControls.HtmlTable htmlTable = CreateModalPopupTable();
            AddTitleRows(htmlTable, ResultText, 1);
            AddNavigationControls(htmlTable, "ItemsWizardPreviousStep();return false;", "HideEntitiesWizardQuestion();");

            m_ViewHtml = GetModalPopupTableAsString(htmlTable);
        }

        private string GetModalPopupTableAsString(System.Web.UI.HtmlControls.HtmlTable htmlTable)
        {
            // The HtmlTextWriter wraps a StringWriter. Flush runs before ToString so that any
            // buffered output is in the returned string.
            System.IO.TextWriter textWriter = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter(textWriter);

            htmlTable.RenderControl(writer);
            writer.Flush();

            return textWriter.ToString();
        }

        private System.Web.UI.HtmlControls.HtmlTable CreateModalPopupTable()
        {
            System.Web.UI.HtmlControls.HtmlTable htmlTable = new System.Web.UI.HtmlControls.HtmlTable();
            return htmlTable;
        }

        private void AddTitleRows(System.Web.UI.HtmlControls.HtmlTable htmlTable, string title, int pageNumber)
        {
            System.Web.UI.HtmlControls.HtmlTableRow tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();
            System.Web.UI.HtmlControls.HtmlTableCell tableCell = new System.Web.UI.HtmlControls.HtmlTableCell();

            // The title is concatenated into InnerHtml as is, so any tags in it are rendered as
            // HTML rather than as text.
            tableCell.InnerHtml = "<h3>" + title + "</h3>";
            tableCell.Attributes.Add("class", "vatExpertModal__entities-wizard--title");
            tableRow.Cells.Add(tableCell);

            htmlTable.Rows.Add(tableRow);
        }

        /// <summary>
        /// Appends a row holding one cell with no content.
        /// </summary>
        private void AddEmptyRow(System.Web.UI.HtmlControls.HtmlTable htmlTable)
        {
            System.Web.UI.HtmlControls.HtmlTableCell tableCell = new System.Web.UI.HtmlControls.HtmlTableCell();
            System.Web.UI.HtmlControls.HtmlTableRow tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();

            tableCell.InnerHtml = "";
            tableRow.Cells.Add(tableCell);
            htmlTable.Rows.Add(tableRow);
        }
        /// <summary>
        /// All three buttons share one cell in a single row, in the order Previous, Next, Stop. A
        /// null or empty Previous handler adds the disabled attribute instead of an onclick.
        /// </summary>
        private void AddNavigationControls(System.Web.UI.HtmlControls.HtmlTable htmlTable, string previousButtonOnClick, string nextButtonOnClick)
        {
            System.Web.UI.HtmlControls.HtmlTableCell tableCell = new System.Web.UI.HtmlControls.HtmlTableCell();
            System.Web.UI.HtmlControls.HtmlTableRow tableRow = new System.Web.UI.HtmlControls.HtmlTableRow();

            System.Web.UI.HtmlControls.HtmlButton btn = new System.Web.UI.HtmlControls.HtmlButton();
            btn.InnerHtml = "Previous";
            if (String.IsNullOrEmpty(previousButtonOnClick))
            {
                //disable button
                btn.Attributes.Add("disabled","true");
            }
            else
            {
                btn.Attributes.Add("onclick", previousButtonOnClick);
            }
            btn.Attributes.Add("class", "button button__app");
            tableCell.Controls.Add(btn);

            btn = new System.Web.UI.HtmlControls.HtmlButton();
            btn.InnerHtml = "Next";
            btn.Attributes.Add("onclick", nextButtonOnClick);
            btn.Attributes.Add("class", "button button__app");
            tableCell.Controls.Add(btn);

            btn = CreateStopButton();
            btn.Attributes.Add("class", "button button__app");
            tableCell.Controls.Add(btn);


            tableRow.Cells.Add(tableCell);
            htmlTable.Rows.Add(tableRow);
        }

        private void AddRadioButton(System.Web.UI.HtmlControls.HtmlTableCell htmlCell, int value, string caption, string stateProperty)
        {
            System.Web.UI.HtmlControls.HtmlInputButton btn = new System.Web.UI.HtmlControls.HtmlInputButton("radio");
            btn.ID = "EntitiesWizard";
            // Clicking the radio assigns the value to the named state property. For example,
            // stateProperty "Step" with value 2 produces "_entitiesWizardState.Step = 2;".
            btn.Attributes.Add("onclick", String.Format("_entitiesWizardState.{0} = {1};", stateProperty, value));

            htmlCell.Controls.Add(btn);
            System.Web.UI.LiteralControl literalControl = new System.Web.UI.LiteralControl("<span>" + caption + "</span>");

            htmlCell.Controls.Add(literalControl);
        }

        /// <summary>
        /// This method sets only the caption and the handler that hides the popup. Callers add the
        /// CSS class themselves.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlButton CreateStopButton()
        {
            System.Web.UI.HtmlControls.HtmlButton btn = new System.Web.UI.HtmlControls.HtmlButton();
            btn.InnerHtml = String.Format("{0}", "Stop");

            btn.Attributes.Add("onclick", "HideEntitiesWizardQuestion();");
            return btn;
        }
        
        private System.Web.UI.HtmlControls.HtmlSelect CreateOptionsListControl(List<string> options)
        {
            System.Web.UI.HtmlControls.HtmlSelect listControl = new System.Web.UI.HtmlControls.HtmlSelect();

            // Double-clicking an entry advances the wizard just as the Next button does.
            listControl.Attributes.Add("ondblclick", "ItemsWizardNextStep();return false;");

            // Several options can be selected at once, and ten rows are visible.
            listControl.Multiple = true;
            listControl.Size = 10;

            // Each option's text is used as both its display text and its value. An empty list
            // yields an empty select, and a null list throws here.
            foreach (string option in options)
            {
                listControl.Items.Add(new System.Web.UI.WebControls.ListItem(option, option));
            }

            return listControl;
        }

        #region IItemsWizardView Members

        /// <summary>
        /// Returns the markup of the last built step, not a freshly rendered one.
        /// </summary>
        public string GetHtml()
        {
            return m_ViewHtml;
        }

        #endregion
    }
}
