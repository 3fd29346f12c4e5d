/*
 * Plain holder for one step's outcome of the item wizard: the state to carry forward, the
 * completion flag, the question text, and the found item's id and description, each exposed
 * through a get/set property.
 */
namespace Galmelia.Engine.Items
{
    public class ItemsWizardResponse
    {
        public ItemsWizardState ItemsWizardState
        {
            get { return m_ItemsWizardState; }
            set { m_ItemsWizardState = value; }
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
        /// Defaults to 0, not the -1 that ItemsWizard uses for no item.
        /// </summary>
        public int ItemId
        {
            get { return m_ItemId; }
            set { m_ItemId = value; }
        }

        public string ItemDescription
        {
            get { return m_ItemDescription; }
            set { m_ItemDescription = value; }
        }

        private ItemsWizardState m_ItemsWizardState;
        private bool m_WizardCompleted;
        private string m_Question;
        private int m_ItemId;
        private string m_ItemDescription;
    }
}
