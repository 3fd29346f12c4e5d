/*
 * Twenty-three languages numbered implicitly from taDutch at 0 to taTurkish at 22, so member order
 * fixes each numeric value.
 */
namespace Galmelia.Globalization.Enums
{
	public enum LanguageValue
	{
		taDutch,
		taFrench,
		taEnglish,
		taSpanish,
		taGerman,
		taPortuguese,
		taItalian,
		taGreek,
		taDanish,
		taFinnish,
		taSwedish,
		taBulgarian,
		taEstonian,
		taHungarian,
		taLatvian,
		taLithuanian,
		taPolish,
		taRumanian,
		taSlovakian,
		taSlovenian,
		taCzech,
		taMaltese,
		taTurkish
	}
}
