namespace iVATEngineService
{
	/// <summary>
	/// A response document belongs to a request xml document. Typically, the iVATEngine service will receive an xml document which 
	/// contains a certain number of items to analyse and some services may be interested, as well, to include exception (IVATEngineException)
	/// at request level. So each input document which will be received by the service will have a corrispondent response document to be created by the service.
	/// </summary>
	public interface IResponseDocument
	{
		/// <summary>
		/// Adds an exception at request level rather than to a single item.
		/// </summary>
		void AddEngineException(string exceptionMessage);
	}
}
