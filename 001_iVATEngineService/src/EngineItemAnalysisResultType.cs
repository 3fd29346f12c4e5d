/*
 * Two kinds of result an engine item analysis can yield.
 */
namespace iVATEngineService
{
	public enum EngineItemAnalysisResultType
	{
		AnalysisResult,
		UnknownFact
	}
}
