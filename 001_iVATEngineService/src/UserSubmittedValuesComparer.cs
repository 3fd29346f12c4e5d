/*
 * Compares the VAT rate a user submitted in an input document with the rate the engine calculated,
 * and reports the outcome as a ValuesComparerResult. CheckForMismatches reads the document type
 * and goes on only for purchase types. It takes the submitted rate from the input document and the
 * calculated rate from the engine response XML, then compares them after rounding both to two
 * decimals. Each missing or unparsable value yields notChecked with a reason, and an exception
 * yields error.
 */
using System;
using System.Xml;

namespace iVATEngineService
{
	/// <summary>
	/// Pairs a comparison outcome with a message. A default-constructed instance has a null message
	/// and ResultType checkedAndEqual, the enum's zero value.
	/// </summary>
	public struct ValuesComparerResult
	{
		public ValuesComparerResultType ResultType; 
		private string m_Message;

		public ValuesComparerResult(ValuesComparerResultType resultType, string message)
		{ 
			this.ResultType = resultType;
			this.m_Message = message;
		}

		public string Message
		{
			get 
			{
				// The equal case passes String.Empty, which is returned as is; only a null message
				// becomes the placeholder.
				if (this.m_Message != null)
				{
					return this.m_Message;
				}
				else
				{
					return "Message not available";
				}
			}
		}
	}

	public class UserSubmittedValuesComparer
	{
		public UserSubmittedValuesComparer()
		{
		}

        public ValuesComparerResult CheckForMismatches(iVATEngineInputDocument engineInputDocument, System.Xml.XmlDocument engineReponse)
		{
			try 
			{
				//get document type
				iVATEngineInputDocumentField documentTypeField = engineInputDocument.GetFieldValue(iVATEngineInputDocumentFieldType.documentType);
				if (documentTypeField.IsNull)
				{
					return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: Document type could not be determined");
				}

				int documentTypeIndex;
				if (!Int32.TryParse(documentTypeField.FieldValue, out documentTypeIndex))
				{
					return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: the value specified as document type is not a valid integer");
				}

				iVATEngineInputDocumentField submittedValueField;
				XmlNode engineResponseValueNode;
				double submittedValue;
				double calculatedValue;

				switch (documentTypeIndex)
				{
					case 1: //purchase
					case 3: //non-deductible purchase
						submittedValue = -1;
						calculatedValue = -1;
						//get submitted vat rate
						submittedValueField = engineInputDocument.GetFieldValue(iVATEngineInputDocumentFieldType.vatRate, 1);
						if (submittedValueField.IsNull)
						{
							return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: not vat rate found in submitted document");
						}
						else if (!double.TryParse(submittedValueField.FieldValue, out submittedValue))
						{
							return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: the value specified for vat rate is not a valid double");
						}

						//get calculated vat rate
						engineResponseValueNode = engineReponse.DocumentElement.SelectSingleNode("/iVATEngineItemResponse/AnalysisResult/VATRate");
						// The XPath is absolute, so it matches only when the response root is
						// iVATEngineItemResponse. A response with no root element throws and ends
						// in the error result.
						if (engineResponseValueNode == null)
						{
							return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: value calculated by engine could not be found");
						}
						else if (!double.TryParse(engineResponseValueNode.InnerText, out calculatedValue))
						{
							return new ValuesComparerResult(ValuesComparerResultType.notChecked, "No check executed: engine returned an invalid double value");
						}

						//compare
						submittedValue = Math.Round(submittedValue, 2);
						calculatedValue = Math.Round(calculatedValue, 2);
						// Both values were rounded with Math.Round's default to-even rule, so
						// 19.999 and 20 both become 20 and match. 19.994 becomes 19.99 and is
						// reported as not matching 20.
						if (submittedValue.CompareTo(calculatedValue) == 0)
						{
							return new ValuesComparerResult(ValuesComparerResultType.checkedAndEqual, String.Empty);
						}
						else
						{
							return new ValuesComparerResult(ValuesComparerResultType.checkedAndNotEqual, "Calculated VAT rate " + calculatedValue.ToString() + "% does not match the VAT rate received from the input " + submittedValue.ToString() + "%");
						}
					default:
						return new ValuesComparerResult(ValuesComparerResultType.notChecked, "The submitted document is not a purchase document");
				}

			}
			catch
			{
				// Catches every exception thrown above, for example from a null engine response,
				// so the caller still gets a result.
				return new ValuesComparerResult(ValuesComparerResultType.error, "Error when checking VAT rate values");
			}
		}

		private void CompareVATRates()
		{

		}
	}
}
