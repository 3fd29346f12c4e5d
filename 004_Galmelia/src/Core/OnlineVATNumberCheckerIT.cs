/*
 * Checks a VAT number by posting its country ISO code and number to a web form, then reading the
 * returned HTML for fixed Italian phrases. Callers can call CheckVATNumberOnline directly. They
 * can also call StartCheckVATNumberOnline, which runs the same check on a thread-pool thread and
 * reports through OnCheckResult. Failures from the request or from an unrecognized page are caught
 * and returned as a checkError result carrying the exception message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Galmelia.Core.BaseClasses;
using Galmelia.Core.Enums;
using Galmelia.Core.Interfaces;

namespace Galmelia.Core {
	public class OnlineVATNumberCheckerIT : VATNumberCheckerBase, IOnlineVATNumberChecker {

		#region Constants
		const string WebsiteAddress = "http://www1.agenziaentrate.it/servizi/vies/transazione.htm";
		#endregion

		#region Event managing
		public event VATNumberCheckResultEventHandler OnCheckResult;
		#endregion

		#region Initialization and Finalization
		public OnlineVATNumberCheckerIT(VATNumber checkVATNumber) : base(checkVATNumber) { }
		public void StartCheckVATNumberOnline() {
			ThreadPool.QueueUserWorkItem(VatNumberCheckThread);
		}
		/// <summary>
		/// Runs on a pool thread, so subscribers are called on that thread. Copying the event to a
		/// local avoids a null call if the last handler unsubscribes after the check.
		/// </summary>
		private void VatNumberCheckThread(Object stateInfo) {
			VATNumberCheckResult res = CheckVATNumberOnline();
			VATNumberCheckResultEventHandler handler = OnCheckResult;
			if (handler != null) {
				handler(res); // Notification about event
			}
		}
		#endregion

		#region Public Methods

		public VATNumberCheckResult CheckVATNumberOnline() {
			try {
				if (m_checkVATNumber == null) {
					throw new Exception("OnlineVATNumberCheckerVIES - Null reference passed for VAT number");
				}
				bool lCheckResult = GetWebsiteResult();
				if (lCheckResult) {
					return new VATNumberCheckResult(VATNumberCheckResultType.approved);
				}
				else {
					return new VATNumberCheckResult(VATNumberCheckResultType.rejected);
				}
			}
			catch (Exception ex) {
				return new VATNumberCheckResult(VATNumberCheckResultType.checkError, ex.Message);
			}
		}
		#endregion

		#region Supporting Methods

		/// <summary>
		/// The valid phrase is tested first. The invalid phrase does not contain it, since NON sits
		/// between IVA and VALIDO.
		/// </summary>
		private bool GetWebsiteResult() {
			string s = GetWebPage();
			// Look for "VALIDO" or "NON VALIDO" in string result s
			if (s.IndexOf("CODICE IVA VALIDO") > -1) {
				#region Exact VAT Nr. Found
				int pos = s.IndexOf("Data di fine validit");
				// Cuts from the end-of-validity label to the first closing cell tag, and a ---
				// cell there means no end date. Otherwise the first cell's text is parsed with
				// it-IT day/month/year order, and a date on or before now means invalid.
				if (pos > 0) { // otherwise it is "Data di inizio validit" and there is no "Data di fine validit"
					string s2 = s.Substring(pos);
					s2 = s2.Substring(0, s2.IndexOf("</td>") + 5);
					if (s2.IndexOf("<td>---</td>") > 0) {
						return true; // There is no "Data fine validit"
					}
					pos = s2.IndexOf("<td>") + 4;
					s2 = s2.Substring(pos, s2.IndexOf("</td>") - pos);
					DateTime d2 = DateTime.Parse(s2, new CultureInfo("it-IT"));
					if (d2 <= DateTime.Now) {
						return false; // the VAT number is invalid
					}
					return true; // "data di fine validit" is in the future so the VAT number is valid
				}
				return true;
				#endregion
			}
			else if (s.IndexOf("CODICE IVA NON VALIDO") > -1) {
				#region Exact VAT Nr. Not found
				return false;
				#endregion
			}
			else if (s.IndexOf("IL SERVIZIO NON E AL MOMENTO DISPONIBILE") > -1
			    || s.IndexOf("OPERAZIONE AL MOMENTO NON E") > -1 //"operazione al momento non è disponibile"
			) {
				// Unavailability is thrown, so CheckVATNumberOnline reports checkError rather than
				// rejected.
				throw new Exception("Service is not available at this moment.");
			}
			else {
				throw new Exception("OnlineVATNumberCheckerIT.GetWebsiteResult - could not interpret result string.");
			}
		}
        private string GetWebPage() {
            try {
                WebRequest req = HttpWebRequest.Create(WebsiteAddress);
                // The timeout is 6000 milliseconds. ContentLength is set before the body is
                // written because it must match the byte count sent.
                req.Timeout = 6000;
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                string isoCode = m_checkVATNumber.VATNrCountry.GetIsoCodeVATNumber();
                // The form body is s=<ISO code>&p=<number>, ASCII-encoded, so characters outside
                // ASCII become question marks.
                string reqString = "s=" + isoCode + "&p=" + m_checkVATNumber.VATNrNumber;
                byte[] reqData = Encoding.ASCII.GetBytes(reqString);
                req.ContentLength = reqData.Length;
                Stream reqStream = req.GetRequestStream();
                reqStream.Write(reqData, 0, reqData.Length);
                reqStream.Close();
                WebResponse res = req.GetResponse();
                Stream ResStream = res.GetResponseStream();
                string responseData = string.Empty;
                using(StreamReader sr = new StreamReader(ResStream)) {
                    responseData = sr.ReadToEnd();
                }
                return responseData;
            }
            catch(Exception ex) {
                // Rethrown with the method name and the original message, which
                // CheckVATNumberOnline then turns into a checkError result.
                throw new Exception("OnlineVATNumberCheckerIT.GetWebPage"
                    + "\r\n" + ex.Message);
            }
        }
		#endregion
	}
}
