/*
 * Supplies the wizard's texts as eighteen get-only string properties named after the Dutch wording
 * itself. The interface has no methods and no setters, so a consumer can only read each text.
 */
namespace Galmelia.Engine.Persons.Interfaces
{
    public interface IEntitiesWizardTranslations
    {
        /// <summary>
        /// Each identifier is a whole phrase, so changing a member's wording means renaming the
        /// property. That rename forces every implementer and every caller of it to change as well.
        /// </summary>
        string Wat_is_de_situatie_van_de_klant_leverancier_in_de_andere_landen { get; }
        string Beschikt_in_de_andere_landen_over_een_BTW_nummer_via_directe_registratie { get; }
        string Beschikt_in_bepaalde_andere_landen_over_een_BTW_nummer_via_een_aansprakelijk_vertegenwoordiger { get; }
        string Beschikt_in_de_andere_landen_over_een_BTW_nummer_via_een_vaste_inrichting { get; }
        string Heeft_de_klant_leverancier_meerdere_BTW_nummers { get; }
        string Enkel_een_BTW_nummer_in_eigen_land { get; }
        string Ook_een_BTW_nummer_in_de_andere_landen { get; }
        string Een_BTW_nummer_in_eigen_land_en_in_de_andere_landen_vertegenwoordigd_door_een_agent_die_beschikt_over_een_globaal_BTW_nummer { get; }
        string Heeft_de_klant_leverancier_recht_op_aftrek { get; }
        string Belastingplichtige_met_volledig_recht_op_aftrek { get; }
        string Belastingplichtige_zonder_recht_op_aftrek { get; }
        string Gemengde_belastingplichtige { get; }
        string Tot_welke_categorie_behoort_de_entiteit { get; }
        string Belastingplichtige_die_een_economische_activiteit_uitoefent { get; }
        string Prive_persoon { get; }
        string Niet_belastingplichtige_rechtspersoon_bv_overheidsinstelling { get; }
        string In_welk_land_is_het_bedrijf_gevestigd { get; }
        /// <summary>
        /// Stop is the only one-word member, but it is an ordinary string property like the others.
        /// </summary>
        string Stop { get; }
    }
}
