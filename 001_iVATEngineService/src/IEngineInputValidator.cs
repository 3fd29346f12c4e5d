/*
 * Contract for checking an XmlDocument, with a message to report when the check fails.
 */
using System.Xml;

namespace iVATEngineService
{
	public interface IEngineInputValidator
	{
		bool Validate(XmlDocument validateDocument);
		string GetErrorMessage();
	}
}
