/*
 * Outcomes of a value comparison: equal, unequal, skipped, or failed.
 */
namespace iVATEngineService
{
	public enum ValuesComparerResultType
	{
		checkedAndEqual,
		checkedAndNotEqual,
		notChecked,
		error
	}
}
