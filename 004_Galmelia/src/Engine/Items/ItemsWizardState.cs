namespace Galmelia.Engine.Items
{
    public class ItemsWizardState
    {
        // maakt gebruik van xpath om te nagaan wat er reeds werd beantwoord in de ItemsWizard.
        public bool IsFirstQuestion()
        {
            // The wizard's path is "ItemWizard" only at the start; every answered question appends
            // a segment that PreviousStep removes again.
            return (WizardXPath == "ItemWizard");
        }

        // XPath waar de ItemsWizard begint
        public string WizardXPath = "ItemWizard";

        // De gebruikte keuze waarin de ItemsWizard wordt doorgeraden
        public int UserSelection = -1;
    }
}
