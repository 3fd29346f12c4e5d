/*
 * Eleven codes, from siNone at zero to siDentalTechnicians at ten.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum SpecialInfoValue
	{
		siNone,
		siAM,
		siEU,
		siPA,
		siNB,
		siEO,
		siIO,
		siAG,
		siTaxableDealer,
		siHospital,
		siDentalTechnicians
	}
}
