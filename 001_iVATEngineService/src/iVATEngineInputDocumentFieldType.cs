/*
 * Kinds of fields that can be looked up in an input document.
 */
namespace iVATEngineService
{
	public enum iVATEngineInputDocumentFieldType
	{
		documentType,
		vatRate,
		invoiceNumber,
		callerReferenceId
	}
}
