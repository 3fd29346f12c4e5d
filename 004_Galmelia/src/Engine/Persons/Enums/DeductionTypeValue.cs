/*
 * Deduction kinds with implicit values: saFull 0, saMixed 1, saNone 2.
 */
namespace Galmelia.Engine.Persons.Enums
{
	public enum DeductionTypeValue
	{
		saFull,
		saMixed,
		saNone
	}
}
