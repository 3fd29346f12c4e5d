/*
 * Declares the three values of EngineParameterType.
 */
namespace iVATEngineService
{
	public enum EngineParameterType
	{
		engineParameter1, 
		engineParameter2,
		engineParameter3
	}
}
