/*
 * Guides a user to a person or company classification by asking, in fixed order, for country,
 * category, deduction rights, VAT number setup and situation in other countries. It then looks up
 * an entity for the resulting type code and country. The wizard keeps no step counter: each
 * NextStep call re-reads EntitiesWizardState and asks the first question whose answer is unset or
 * out of range, or completes as soon as the answers so far decide a code. PreviousStep clears the
 * latest answered field and reruns NextStep. Questions reach the view as EntitiesWizardByteOption
 * lists, and all labels come from the injected translations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Engine.Persons.View.Interfaces;
using Galmelia.Engine.Persons.Interfaces;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using System.Collections;
using System.Threading;

namespace Galmelia.Engine.Persons
{
    #region Ab02 - ByteOption

    #region Ab04 Class EntitiesWizardByteOption

    /// <summary>
    /// One answer choice handed to the view. Value is the number NextStep expects in the state
    /// property named by StateKey; for example, 1 under 'Category' leads to the 'PRIVE' code.
    /// </summary>
    public class EntitiesWizardByteOption
    {
        #region Private

        private string m_Title;
        private int m_Value;
        private string m_StateKey;

        #endregion // Members

        #region Constructors

        public EntitiesWizardByteOption(string title, int value, string stateKey)
        {
            this.Title = title;
            this.Value = value;
            this.StateKey = stateKey;
        }

        #endregion // Constructors

        #region Properties

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        public int Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public string StateKey
        {
            get { return m_StateKey; }
            set { m_StateKey = value; }
        }

        #endregion // Properties
    }

    #endregion // Ab04

    #endregion

    #region Class EntitiesWizard

    /// <summary>
    /// Een wizard die aan de hand van vragen met enkele antwoordmogelijkheden de gebruiker
    /// naar een correcte persoonclassificatie leidt.
    /// </summary>
    public class EntitiesWizard
    {
        #region Members 

        private IEntitiesWizardView m_EntitiesWizardHtmlView;
        private readonly IEntitiesWizardTranslations m_EntitiesWizardTranslations;
        private Galmelia.Globalization.TranslationFile m_TranslationFile;
        private Galmelia.Core.Country m_EntityCountry;
        /// <summary>
        /// May be null, in which case NextStep starts with the country question; PreviousStep,
        /// however, dereferences it and needs it set.
        /// </summary>
        private EntitiesWizardState m_State;
        private bool m_WizardCompleted;
        private int m_EntityID = -1;

        #endregion

        #region Ab05 Constructors

        public EntitiesWizard(IEntitiesWizardView entitiesWizardView, IEntitiesWizardTranslations entitiesWizardTranslations, TranslationFile translationFile)
        {
            m_EntitiesWizardTranslations = entitiesWizardTranslations;
            m_EntitiesWizardHtmlView = entitiesWizardView;
            m_TranslationFile = translationFile;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Not read by NextStep, which takes the country from State.EntityCountry instead.
        /// </summary>
        public Country EntityCountry
        {
            get { return m_EntityCountry; }
            set { m_EntityCountry = value; }
        }

        public EntitiesWizardState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public bool WizardCompleted
        {
            get { return m_WizardCompleted; }
            set { m_WizardCompleted = value; }
        }

        public int EntityID
        {
            get { return m_EntityID; }
            set { m_EntityID = value; }
        }

        #endregion

        #region Ab03 Methods

        /// <summary>
        /// Walks the answers in question order and stops at the first step that either asks or
        /// completes. Example: with a parsed country, Category 0, DeductionRights 0,
        /// MultipleVATNumbers 1 and NonDomesticCountryInfo -1, the non-domestic question is asked;
        /// with NonDomesticCountryInfo 1 instead, it completes with 'REPRES'. Only one question or
        /// completion happens per call, so progress depends on the answer being written into State
        /// before the next call.
        /// </summary>
        public void NextStep()
        {
            Country tempCountry = new Country(CountryValue.laNoCountry);

            if (m_State != null)
            {
                try
                {
                    // A country string for which the Country constructor throws is treated like no
                    // country, so the country question comes back. Past the next check m_State is
                    // non-null, since a country can only come from it.
                    tempCountry = new Country(m_State.EntityCountry);
                }
                catch { }
            }

            if (tempCountry.Value == CountryValue.laNoCountry)
            {
                AskCountryQuestion();
                return;
            }

            // Enum.IsDefined is false for the initial -1 and for any number outside 0–2, so such a
            // value counts as unanswered and the question is asked.
            if (!Enum.IsDefined(typeof(EntitiesWizard.EntityCategory), m_State.Category))
            {
                AskEntityCategoryQuestion();
                return;
            }

            if (m_State.Category == (int)EntitiesWizard.EntityCategory.PrivatePerson)
            {
                // Privé
                CompleteWizard(tempCountry, "PRIVE");
                return;
            }

            if (m_State.Category == (int)EntitiesWizard.EntityCategory.NonTaxableLegalEntity)
            {
                // Overheidsinstelling
                CompleteWizard(tempCountry, "GOVERNMENT");
                return;
            }

            if (!Enum.IsDefined(typeof(EntitiesWizard.EntityDeductionRights), m_State.DeductionRights))
            {
                AskRightOnDeductionQuestion();
                return;
            }

            // Only Full (0) continues to the VAT number question; None and Mixed both complete
            // here.
            if (m_State.DeductionRights == (byte)EntitiesWizard.EntityDeductionRights.None)
            {
                // hospital
                CompleteWizard(tempCountry, "HOSPITAL");
                return;
            }

            if (m_State.DeductionRights == (byte)EntitiesWizard.EntityDeductionRights.Mixed)
            {
                // financiele instelling
                CompleteWizard(tempCountry, "FIN");
                return;
            }

            if (!Enum.IsDefined(typeof(EntitiesWizard.MultipleVATNumbers), m_State.MultipleVATNumbers))
            {
                AskMultipleVATNumbersQuestion();
                return;
            }

            // Only VATNumbersAlsoInOtherCountries (1) leads on to the question about other
            // countries.
            if (m_State.MultipleVATNumbers == (byte)EntitiesWizard.MultipleVATNumbers.OneVATNumberInHomeCountry)
            {
                CompleteWizard(tempCountry, "COMPANY");
                return;
            }

            if (m_State.MultipleVATNumbers == (byte)EntitiesWizard.MultipleVATNumbers.RepresentatedByAgentWithGlobalNumber)
            {
                CompleteWizard(tempCountry, "GLOBAL");
                return;
            }

            if (!Enum.IsDefined(typeof(EntitiesWizard.SituationInNonDomesticCountries), m_State.NonDomesticCountryInfo))
            {
                AskNonDomesticCountryQuestion();
                return;
            }

            if (m_State.NonDomesticCountryInfo == (int)EntitiesWizard.SituationInNonDomesticCountries.FixedEstablishment)
            {
                CompleteWizard(tempCountry, "TRADING");
                return;
            }

            if (m_State.NonDomesticCountryInfo == (int)EntitiesWizard.SituationInNonDomesticCountries.TaxRepresentative)
            {
                CompleteWizard(tempCountry, "REPRES");
                return;
            }

            if (m_State.NonDomesticCountryInfo == (int)EntitiesWizard.SituationInNonDomesticCountries.PermanentEstablishment)
            {
                CompleteWizard(tempCountry, "INTERNATIONAL");
                return;
            }

            this.WizardCompleted = true;
        }

        /// <summary>
        /// Clears the deepest answer that holds a defined value, checking from the last question
        /// back to the country, then lets NextStep ask that question again. Example: Category 0,
        /// DeductionRights 0 and MultipleVATNumbers -1 clears DeductionRights, and the deduction
        /// question reappears. After a completion on Category 1 the later fields are still -1, so
        /// Category is cleared. State must be set.
        /// </summary>
        public void PreviousStep()
        {

            if (Enum.IsDefined(typeof(EntitiesWizard.SituationInNonDomesticCountries), m_State.NonDomesticCountryInfo))
            {
                // we gaan terug van situation in non-domestic countries to MultileVATNumbers
                m_State.NonDomesticCountryInfo = -1;
            }

            else
            {
                if (Enum.IsDefined(typeof(EntitiesWizard.MultipleVATNumbers), m_State.MultipleVATNumbers))
                {
                    // we gaan terug van multiple VAT Numbers naar DeductionRights
                    m_State.MultipleVATNumbers = -1;
                }
                else
                {
                    if (Enum.IsDefined(typeof(EntitiesWizard.EntityDeductionRights), m_State.DeductionRights))
                    {
                        // we gaan terug van DeductionRights to Category
                        m_State.DeductionRights = -1;
                    }
                    else
                    {
                        if (Enum.IsDefined(typeof(EntitiesWizard.EntityCategory), m_State.Category))
                        {
                            // We gaan terug van Category to Choose the country
                            m_State.Category = -1;
                        }
                        else
                        {
                            // With no answer left, clearing the country brings back the country
                            // question, and repeated calls stay there.
                            m_State.EntityCountry = null;
                        }
                    }
                }
            }
            NextStep();
        }

        #endregion // Methods

        #region Ab04 Private Methods

        #region CompleteWizard

        /// <summary>
        /// Only records the result and sends nothing to the view, so the outcome is visible only
        /// through EntityID and WizardCompleted.
        /// </summary>
        private void CompleteWizard(Galmelia.Core.Country country, String entityName)
        {
            FindEntity(country, entityName);
            m_WizardCompleted = true;
        }

        #endregion

        #region FindEntity

        /// <summary>
        /// Filters by the country's numeric value and the type code. Only the first row counts, and
        /// its column 1 becomes EntityID; an empty result leaves -1.
        /// </summary>
        private void FindEntity(Galmelia.Core.Country entityCountry, string entityType)
        {
            PersonDataModule tempPersonDataModule = new PersonDataModule();

            DataView tempEntityDataView = (DataView)tempPersonDataModule.FillInPersons((int)entityCountry.Value, entityType, 1, 10, true);
            DataTable tempEntityDataTable = tempEntityDataView.Table;

            if (tempEntityDataTable.Rows.Count > 0)
            {
                m_EntityID = Convert.ToInt32(tempEntityDataTable.Rows[0][1]);
            }
            else
            {
                m_EntityID = -1;
            }
        }

        #endregion

        #region AskCountryQuestion

        private void AskCountryQuestion()
        {
            // Country names are sorted in the language of the current thread's UI culture, mapped
            // from its two-letter ISO name.
            Galmelia.Globalization.Enums.LanguageValue currentLanguageValue = IsoLanguageConverter.ConvertToGalmeliaLanguage(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);

            PersonDataModule tempPersonDataModule = new PersonDataModule();

            ArrayList originalCountries = (ArrayList)tempPersonDataModule.GetAllPersonCountries(1);

            List<Galmelia.Core.Country> countries = new List<Galmelia.Core.Country>(originalCountries.Count);
            for (int i = 0; i < originalCountries.Count; i++)
            {
                // Each element must be a Country, or the cast throws.
                countries.Add((Galmelia.Core.Country)originalCountries[i]);
            }

            // String.CompareTo compares culture-sensitively under the current culture, and
            // List.Sort gives equal names no guaranteed order.
            countries.Sort(
                delegate(Galmelia.Core.Country x, Galmelia.Core.Country y)
                {
                    return x.GetName(currentLanguageValue, this.m_TranslationFile)
                        .CompareTo(y.GetName(currentLanguageValue, this.m_TranslationFile));
                }
            );

            m_EntitiesWizardHtmlView.AskQuestion(m_EntitiesWizardTranslations.In_welk_land_is_het_bedrijf_gevestigd, countries);
            m_WizardCompleted = false;
        }

        #endregion

        #region Ab04 AskXQuestion

        /// <summary>
        /// The leading number passed to the view is 2 here, and 3, 4 and 5 in the following
        /// questions, in asking order; the country question passes none. Option values 0–2 must
        /// stay in step with EntityCategory, since NextStep compares against those enum numbers.
        /// </summary>
        private void AskEntityCategoryQuestion()
        {
            List<EntitiesWizardByteOption> tempByteOptionsList = new List<EntitiesWizardByteOption>();
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Belastingplichtige_die_een_economische_activiteit_uitoefent, 0, "Category"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Prive_persoon, 1, "Category"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Niet_belastingplichtige_rechtspersoon_bv_overheidsinstelling, 2, "Category"));
            m_EntitiesWizardHtmlView.AskQuestion(2, m_EntitiesWizardTranslations.Tot_welke_categorie_behoort_de_entiteit, tempByteOptionsList, "Category");
            m_WizardCompleted = false;
        }

        private void AskRightOnDeductionQuestion()
        {
            List<EntitiesWizardByteOption> tempByteOptionsList = new List<EntitiesWizardByteOption>();
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Belastingplichtige_met_volledig_recht_op_aftrek, 0, "DeductionRights"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Belastingplichtige_zonder_recht_op_aftrek, 1, "DeductionRights"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Gemengde_belastingplichtige, 2, "DeductionRights"));
            m_EntitiesWizardHtmlView.AskQuestion(3, m_EntitiesWizardTranslations.Heeft_de_klant_leverancier_recht_op_aftrek, tempByteOptionsList, "DeductionRights");
            m_WizardCompleted = false;
        }

        private void AskMultipleVATNumbersQuestion()
        {
            List<EntitiesWizardByteOption> tempByteOptionsList = new List<EntitiesWizardByteOption>();
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Enkel_een_BTW_nummer_in_eigen_land, 0, "MultipleVATNumbers"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Ook_een_BTW_nummer_in_de_andere_landen, 1, "MultipleVATNumbers"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Een_BTW_nummer_in_eigen_land_en_in_de_andere_landen_vertegenwoordigd_door_een_agent_die_beschikt_over_een_globaal_BTW_nummer, 2, "MultipleVATNumbers"));
            m_EntitiesWizardHtmlView.AskQuestion(4, m_EntitiesWizardTranslations.Heeft_de_klant_leverancier_meerdere_BTW_nummers, tempByteOptionsList, "MultipleVATNumbers");
            m_WizardCompleted = false;
        }

        private void AskNonDomesticCountryQuestion()
        {

            List<EntitiesWizardByteOption> tempByteOptionsList = new List<EntitiesWizardByteOption>();
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Beschikt_in_de_andere_landen_over_een_BTW_nummer_via_directe_registratie, 0, "NonDomesticCountryInfo"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Beschikt_in_bepaalde_andere_landen_over_een_BTW_nummer_via_een_aansprakelijk_vertegenwoordiger, 1, "NonDomesticCountryInfo"));
            tempByteOptionsList.Add(new EntitiesWizardByteOption(m_EntitiesWizardTranslations.Beschikt_in_de_andere_landen_over_een_BTW_nummer_via_een_vaste_inrichting, 2, "NonDomesticCountryInfo"));
            m_EntitiesWizardHtmlView.AskQuestion(5, m_EntitiesWizardTranslations.Wat_is_de_situatie_van_de_klant_leverancier_in_de_andere_landen, tempByteOptionsList, "NonDomesticCountryInfo");
            m_WizardCompleted = false;
        }

        #endregion

        #endregion // Private Methods

        #region Types

        /// <summary>
        /// Stored as plain ints in EntitiesWizardState. The state's starting value, -1, is not a
        /// member of any of these enums, and that is what marks a question as unanswered. NextStep
        /// casts some members to byte before comparing, which keeps the same values 0–2.
        /// </summary>
        private enum EntityCategory : int
        {
            TaxPayerWithEconomicActivity = 0,
            PrivatePerson = 1,
            NonTaxableLegalEntity = 2
        }
        private enum EntityDeductionRights : int
        {
            Full = 0,
            None = 1,
            Mixed = 2
        }
        private enum MultipleVATNumbers : int
        {
            OneVATNumberInHomeCountry = 0,
            VATNumbersAlsoInOtherCountries = 1,
            RepresentatedByAgentWithGlobalNumber = 2
        }
        private enum SituationInNonDomesticCountries : int
        {
            FixedEstablishment = 0,
            TaxRepresentative = 1,
            PermanentEstablishment = 2
        }
        #endregion // Types

    } // end class EntitiesWizard

    #endregion // Class EntitiesWizard
}
