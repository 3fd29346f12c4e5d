/*
 * Frequencies with implicit values: bfMonthly 0, bfQuarterly 1, bfOther 2, bfSpecial 3.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum VATReturnFrequencyValue
	{
		bfMonthly,
		bfQuarterly,
		bfOther,
		bfSpecial
	}
}
