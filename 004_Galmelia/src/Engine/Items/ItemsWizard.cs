/*
 * Steps a user through item classification by sending a path string and a language to an
 * IvatServer engine object and reading the XML it returns. Each answer either moves the path on to
 * a new question or yields a result code, which is then matched to items whose names the view
 * shows. ItemsWizardState carries the path and the selected option index between calls and must be
 * assigned first. Analyze is the only writer of the Response document that NextStep, PreviousStep
 * and AskOptions read, so each calls it before reading. The view gets questions through
 * AskQuestion and the final description through ShowResult.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using Galmelia.Engine.Items.View.Interfaces;
using Galmelia.Globalization;

namespace Galmelia.Engine.Items
{
    /// <summary>
    /// Een wizard die aan de hand van vragen met enkele antwoordmogelijkheden de gebruiker naar een correcte artikelclassificatie leidt
    /// </summary>
    public class ItemsWizard
    {
        #region Members

        private IItemsWizardView m_ItemsWizardHtmlView;
        private ItemsWizardState m_State;

        #endregion

        #region Provide ItemsWizard

        public ItemsWizard(IItemsWizardView ItemsWizardView)
        {
            m_ItemsWizardHtmlView = ItemsWizardView;
        }

        #region Response

        // Response is wat de classificatieserver terugzendt
        private XmlDocument Response;

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before NextStep or PreviousStep, which dereference it without a check; the
        /// wizard rewrites its WizardXPath in place.
        /// </summary>
        public ItemsWizardState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        private int m_Language;
        public int Language
        {
            get { return m_Language; }
            set { m_Language = value; }
        }

        private bool m_WizardCompleted;
        public bool WizardCompleted
        {
            get { return m_WizardCompleted; }
            set { m_WizardCompleted = value; }
        }

        /// <summary>
        /// Stays -1 until FindItem finds a row; with several rows it ends as the last row's id.
        /// </summary>
        private int m_ItemID = -1;
        public int ItemID
        {
            get { return m_ItemID; }
            set { m_ItemID = value; }
        }

        private string m_ItemDescription = string.Empty;
        public string ItemDescription
        {
            get { return m_ItemDescription; }
            set { m_ItemDescription = value; }
        }


        #endregion

        #region Public

        /// <summary>
        /// With a selection, the current path is analyzed first. The chosen Option's XPathState
        /// replaces the whole path, and a non-empty Result completes the wizard. Otherwise the path
        /// is analyzed again for the next question. Example: UserSelection 1 picks the second
        /// Option; if it has XPathState 'ItemWizard/X' and no Result, the question the engine
        /// returns for 'ItemWizard/X' is shown.
        /// </summary>
        public void NextStep()
        {
            String Result = String.Empty;
            String Question = String.Empty;
            if (m_State.UserSelection != -1)
            {
                this.Analyze();
                XmlNodeList Options = Response.SelectNodes("descendant::Option");
                // An index past the last Option yields null, so the path is left as it was and its
                // question is asked again.
                if (Options[m_State.UserSelection] != null)
                {
                    XmlNode XPathState = Options[m_State.UserSelection].SelectSingleNode("XPathState");
                    if (XPathState != null)
                    {
                        if (XPathState.InnerText != "")
                        {
                            m_State.WizardXPath = XPathState.InnerText;
                        }
                    }

                    XmlNode ResultNode = Options[m_State.UserSelection].SelectSingleNode("Result");
                    if (ResultNode != null)
                    {
                        if (ResultNode.InnerText != "")
                        {
                            Result = ResultNode.InnerText;
                        }
                    }
                }
            }

            if (Result == String.Empty)
            {
                // Analyzed again because the path may have just changed, and AskOptions reads
                // Response.
                this.Analyze();
                XmlNode QuestionNode = Response.SelectSingleNode("descendant::Question");
                if (QuestionNode != null)
                {
                    Question = QuestionNode.InnerText;
                }
                AskOptions(Question);
            }
            else
            {
                CompleteWizard(Result);
            }
        }

        /// <summary>
        /// Each call makes a new engine object and replaces Response with the returned XML. Any
        /// failure, malformed XML included, is rethrown as a plain Exception that carries only the
        /// message.
        /// </summary>
        public void Analyze()
        {
            IvatServer.IComIvatEngine ivatServer = new IvatServer.ComIvatEngineClass();
            string XmlResult;
            int NofOptions = 0;

            try
            {
                ivatServer.StartItemClassificationWizard(m_State.WizardXPath, out XmlResult, m_Language, ref NofOptions);
                Response = new XmlDocument();
                Response.LoadXml(XmlResult);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public void PreviousStep()
        {
            string Question = string.Empty;

            // A completed wizard keeps its path, including the '/Done' suffix, and that path is
            // analyzed as it is.
            if (!this.WizardCompleted)
            {
                // Drops the last segment: 'ItemWizard/A/B' (length 14, last '/' at 12) becomes
                // 'ItemWizard/A'. At 'ItemWizard' there is no '/', so LastIndexOf gives -1 and
                // Remove throws.
                this.m_State.WizardXPath = this.m_State.WizardXPath.Remove(this.m_State.WizardXPath.LastIndexOf('/'), this.m_State.WizardXPath.Length - this.m_State.WizardXPath.LastIndexOf('/'));
            }

            this.Analyze();
            XmlNode QuestionNode = this.Response.SelectSingleNode("descendant::Question");
            if (QuestionNode != null)
            {
                Question = QuestionNode.InnerText;
            }

            AskOptions(Question);
        }
        #endregion

        #region Private

        private void CompleteWizard(String ItemId)
        {
            m_State.WizardXPath = m_State.WizardXPath + "/Done";
            m_WizardCompleted = true;

            FindItem(ItemId);
            m_ItemsWizardHtmlView.ShowResult(m_ItemDescription);
        }

        /// <summary>
        /// Each row's column 1 is an item id, and that item's English name is appended after a
        /// space, so rows named 'A' and 'B' give ' A B'. With no rows, the Result text itself
        /// becomes the description and ItemID is -1.
        /// </summary>
        private void FindItem(string itemType)
        {
            ItemDataModule ItemDataModule = new ItemDataModule();
            DataView ItemDataView = (DataView)ItemDataModule.FillItems(1, 2, 10, itemType, true, true);
            DataTable ItemDataTable = ItemDataView.Table;
            if (ItemDataTable.Rows.Count > 0)
            {
                m_ItemDescription = "";
                for (int i = 1; i <= ItemDataTable.Rows.Count; i++)
                {
                    m_ItemID = Convert.ToInt32(ItemDataTable.Rows[i - 1][1]);
                    Item Item = ItemDataModule.GetItem(m_ItemID, false);
                    m_ItemDescription = m_ItemDescription + ' ' + Item.GetItemName(new Language(Galmelia.Globalization.Enums.LanguageValue.taEnglish));
                }
            }
            else
            {
                m_ItemID = -1;
                m_ItemDescription = itemType;
            }
        }

        /// <summary>
        /// Option texts keep document order, which matches the indexes NextStep uses for
        /// UserSelection as long as each Option has one Text child. The last argument is true once
        /// the path differs from 'ItemWizard'.
        /// </summary>
        private void AskOptions(string aQuestion)
        {
            List<string> StringOptions = new List<string>();
            XmlNodeList Options = Response.SelectNodes("descendant::Option/Text");
            foreach (XmlNode Option in Options)
            {
                StringOptions.Add(Option.InnerText);
            }
            m_ItemsWizardHtmlView.AskQuestion(aQuestion, StringOptions, !m_State.IsFirstQuestion());
            m_WizardCompleted = false;
        }

        #endregion

        #endregion
    }
}
