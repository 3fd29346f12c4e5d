/*
 * Items wizard view: shows a question with string options and a previous-button flag, or a result
 * text.
 */
using System.Collections.Generic;

namespace Galmelia.Engine.Items.View.Interfaces
{
    public interface IItemsWizardView
    {
        void AskQuestion(string question, List<string> options, bool PreviousButtonEnabled);
        void ShowResult(string ResultText);

    }
}
