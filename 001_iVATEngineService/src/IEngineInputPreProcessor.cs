/*
 * Contract for a preprocessing step that receives the input XmlDocument and returns nothing.
 */
using System.Xml;

namespace iVATEngineService
{
	public interface IEngineInputPreProcessor
	{
		void Execute(XmlDocument xmlDocument);
	}
}
