/*
 * Wizard view with two AskQuestion overloads: one offers a list of countries, the other a numbered
 * page with byte options and a category string.
 */
using System.Collections.Generic;
using Galmelia.Core;

namespace Galmelia.Engine.Persons.View.Interfaces
{
    public interface IEntitiesWizardView
    {
        void AskQuestion(string question, List<Country> countries);
        void AskQuestion(int pageNumber, string question, List<EntitiesWizardByteOption> byteOptions, string category);
    }
}
