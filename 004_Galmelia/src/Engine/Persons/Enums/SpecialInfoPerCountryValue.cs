/*
 * Nine per-country codes numbered from zero; slAannemer, the last, equals 8.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum SpecialInfoPerCountryValue
	{
		slVU,
		slVV,
		slMR,
		slLM,
		slRE,
		slKO,
		slFL,
		slRB,
		slAannemer
	}
}
