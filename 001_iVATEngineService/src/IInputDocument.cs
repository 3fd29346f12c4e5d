/*
 * Contract for an input document that validates itself, explains a failure, and prepares itself.
 */
namespace iVATEngineService
{
	public interface IInputDocument
	{
		bool Validate();
		string GetValidationErrorMessage();
		void Prepare();
	}
}
