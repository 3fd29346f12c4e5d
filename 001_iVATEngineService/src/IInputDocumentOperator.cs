using System;

namespace iVATEngineService
{
	/// <summary>
	/// An input document operator is an object capable to operate an item (deserialized from the request xml document 
	/// received by the service) and execute the required engine analysis (through the various facilities such as rule engine, 
	/// intelligent field engine etc.)
	/// </summary>
	public interface IInputDocumentOperator : IDisposable
	{
		/// <summary>
		/// Writes results and exceptions into the given response document rather than returning
		/// them.
		/// </summary>
		void AnalyseDocument(IInputDocument inputDocument, IResponseDocument responseDocument);
	}
}
