/*
 * Two options with implicit values: sgFixedPercentage 0 and sgEffectiveUse 1.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum MixedDeductionTypeValue
	{
		sgFixedPercentage,
		sgEffectiveUse
	}
}
