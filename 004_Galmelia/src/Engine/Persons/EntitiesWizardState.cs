/*
 * Holds the answers that EntitiesWizard reads on every step, plus a response type that bundles
 * that state with the completion flag, question text and found entity id. Each numeric answer
 * starts at -1, which the wizard treats as unanswered. The wizard's PreviousStep writes -1 back to
 * undo one answer, and null for the country.
 */
namespace Galmelia.Engine.Persons
{
    #region Ab01 Core Wizard State

    public class EntitiesWizardState
    {
        #region Private

        /// <summary>
        /// Starts null; EntitiesWizard builds a Country from this string and treats null, or a
        /// string the constructor throws on, as no country.
        /// </summary>
        private string m_EntityCountry;
        /// <summary>
        /// Valid answers are 0 to 2; any other value, including this default, makes NextStep ask
        /// the category question.
        /// </summary>
        private int m_Category = -1;
        private int m_DeductionRights = -1;
        private int m_MultipleVATNumbers = -1;
        private int m_NonDomesticCountryInfo = -1;

        #endregion

        #region Properties

        public string EntityCountry
        {
            get { return m_EntityCountry; }
            set { m_EntityCountry = value; }
        }

        public int Category
        {
            get { return m_Category; }
            set { m_Category = value; }
        }

        public int DeductionRights
        {
            get { return m_DeductionRights; }
            set { m_DeductionRights = value; }
        }

        public int MultipleVATNumbers
        {
            get { return m_MultipleVATNumbers; }
            set { m_MultipleVATNumbers = value; }
        }

        public int NonDomesticCountryInfo
        {
            get { return m_NonDomesticCountryInfo; }
            set { m_NonDomesticCountryInfo = value; }
        }

        #endregion
    }

    #endregion

    #region Ab02 Response

    public class EntitiesWizardResponse
    {
        #region Private

        private EntitiesWizardState m_EntitiesWizardState;
        private bool m_WizardCompleted;
        private string m_Question;
        private int m_EntityId;

        #endregion

        #region Properties

        public EntitiesWizardState EntitiesWizardState
        {
            get { return m_EntitiesWizardState; }
            set { m_EntitiesWizardState = value; }
        }

        public bool WizardCompleted
        {
            get { return m_WizardCompleted; }
            set { m_WizardCompleted = value; }
        }

        public string Question
        {
            get { return m_Question; }
            set { m_Question = value; }
        }

        /// <summary>
        /// Defaults to 0, while EntitiesWizard uses -1 for no entity found.
        /// </summary>
        public int EntityId
        {
            get { return m_EntityId; }
            set { m_EntityId = value; }
        }

        #endregion
    }

    #endregion
}
