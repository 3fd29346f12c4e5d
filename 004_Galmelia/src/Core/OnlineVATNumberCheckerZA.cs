/*
 * Checks a laZA VAT number through a search page with a GET followed by a POST. The GET reads the
 * page and its view state. The POST sends the number in txtVatNumber with the same cookie
 * container and keep-alive connections. The returned HTML is searched first for an approving
 * result row and then for an invalid-number error label. CheckVATNumberOnline maps this to
 * approved, rejected or checkError, and it reports any caught exception as checkError with the
 * exception's message. StartCheckVATNumberOnline runs the same check on a thread-pool thread and
 * raises OnCheckResult with the result.
 */
using System;
using System.IO;
using System.Net;
using Galmelia.Core.BaseClasses;
using Galmelia.Core.Interfaces;

namespace Galmelia.Core
{
    public class OnlineVATNumberCheckerZA : VATNumberCheckerBase, IOnlineVATNumberChecker
{
		private string m_WebsiteAddress = "https://secure.sarsefiling.co.za/vatvendorsearch/application/VendorExactSearch.aspx";

		public OnlineVATNumberCheckerZA(VATNumber checkVATNumber)
			: base(checkVATNumber)
		{
			// Throws ArgumentException for a number of any country other than laZA, so callers
			// must dispatch on country before constructing this checker.
			if (checkVATNumber == null) throw new System.ArgumentNullException("checkVATNumber");
			if (checkVATNumber.VATNrCountry.Value != Galmelia.Core.Enums.CountryValue.laZA) throw new System.ArgumentException("OnlineVATNumberCheckerZA can only check ZA VAT numbers");
		}

		// VatNumberCheckThread does the signalling of the result
		private void VatNumberCheckThread(Object stateInfo)
		{
			// Runs on the pool thread queued by StartCheckVATNumberOnline, so handlers run off the
			// caller's thread. If no handler is attached, the result is dropped.
			VATNumberCheckResult vatCheckResult = CheckVATNumberOnline();

			if (m_OnCheckResult != null)
			{
				m_OnCheckResult(vatCheckResult);
			}
		}

		#region IOnlineVATNumberChecker Members

		// CheckVATNumberOnline
		public VATNumberCheckResult CheckVATNumberOnline()
		{
			try
			{
				string checkResultInHtml = SubmitVATNumberToWebsite(m_checkVATNumber.VATNrNumber);
				return (VATNumberCheckResult)GetCheckResult(checkResultInHtml);
			}
			catch (System.Exception ex)
			{
				return (VATNumberCheckResult)new VATNumberCheckResult(VATNumberCheckResultType.checkError
																	 , ex.Message);
			}
		}

		// CheckVATNumberOnlineAsynch
		public void StartCheckVATNumberOnline()
		{
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(VatNumberCheckThread));
		}

		private Galmelia.Core.Interfaces.VATNumberCheckResultEventHandler m_OnCheckResult;

		public event Galmelia.Core.Interfaces.VATNumberCheckResultEventHandler OnCheckResult
		{
			add { m_OnCheckResult += value; }
			remove { m_OnCheckResult -= value; }
		}

		#endregion

		// Submit VATNumberToWebsite returns checkResultInHtml
		private string SubmitVATNumberToWebsite(string vatNumber)
		{
			
			// One CookieContainer serves both requests, so cookies from the GET response are sent
			// back with the POST.
			System.Net.CookieContainer cookies = new System.Net.CookieContainer();
			HttpWebRequest webRequest = (System.Net.HttpWebRequest)(HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
			webRequest.CookieContainer = cookies;
			webRequest.KeepAlive = true;
			webRequest.ContentType = "application/x-www-form-urlencoded";
			webRequest.Method = "GET";
			System.IO.Stream responseStream = webRequest.GetResponse().GetResponseStream();
			string checkResultInHtml = string.Empty;
			using(StreamReader sr = new StreamReader(responseStream))
			{
				checkResultInHtml  = sr.ReadToEnd();
			}

			string viewState = ExtractViewState(checkResultInHtml);

			// txtDescription is posted empty, so the search uses only the number. The view state
			// and the number are inserted into the body as they are.
			string s = string.Format("__VIEWSTATE={0}&btnSearch=Search&txtVatNumber={1}&txtDescription=", viewState, vatNumber);
			webRequest = (HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
			webRequest.KeepAlive = true;
			webRequest.ContentType = "application/x-www-form-urlencoded";
			webRequest.Method = "POST";
			webRequest.CookieContainer = cookies;
			System.IO.StreamWriter strmSender = (System.IO.StreamWriter)new StreamWriter(webRequest.GetRequestStream());
			strmSender.Write(s);
			strmSender.Close();

			//Now read the response back
			responseStream = webRequest.GetResponse().GetResponseStream();
			checkResultInHtml = string.Empty;
			using (StreamReader sr = new StreamReader(responseStream))
			{
				checkResultInHtml = sr.ReadToEnd();
			}

			return checkResultInHtml;
		}

		// GetCheckResult returns VATNumberCheckResult
		private VATNumberCheckResult GetCheckResult(string checkResultInHtml)
		{
			// Search for valid result
			int indexOfSearchText = checkResultInHtml.IndexOf("<tr class=\"TDBack1\">");
			// Approval requires the first TDBack1 row, cut off at its first </tr>, to contain both
			// "VAT Trading Name" and "VAT Registration Number" after position 0.
			if (indexOfSearchText > 0)
			{
				string htmlPartFromSearchText = checkResultInHtml.Substring(indexOfSearchText);
				// If no </tr> follows the row, IndexOf returns -1 and Substring throws.
				// CheckVATNumberOnline then reports checkError with that exception's message.
				htmlPartFromSearchText = htmlPartFromSearchText.Substring(0, htmlPartFromSearchText.IndexOf("</tr>"));
				if (htmlPartFromSearchText != string.Empty &&
					htmlPartFromSearchText.IndexOf("VAT Trading Name") > 0 &&
					htmlPartFromSearchText.IndexOf("VAT Registration Number") > 0)
				{
					return new VATNumberCheckResult(VATNumberCheckResultType.approved);
				}
			}

			// Search for invalid
			indexOfSearchText = checkResultInHtml.IndexOf("<span id=\"lblError");
			// The lblError span is examined only when no approving row was found. Its text up to
			// </span> must contain "Invalid Vat Number" to give rejected; any other error text
			// falls through to checkError.
			if (indexOfSearchText > 0)
			{
				string htmlPartFromSearchText = checkResultInHtml.Substring(indexOfSearchText);
				htmlPartFromSearchText = htmlPartFromSearchText.Substring(0, htmlPartFromSearchText.IndexOf("</span>"));
				if (htmlPartFromSearchText != string.Empty &&
					htmlPartFromSearchText.IndexOf("Invalid Vat Number") > 0)
				{
					return new VATNumberCheckResult(VATNumberCheckResultType.rejected);
				}
			}
			
			// Reached when the page has neither an approving row nor the invalid-number message,
			// for example after the page layout changes.
			return (VATNumberCheckResult)new VATNumberCheckResult(VATNumberCheckResultType.checkError
																, "Check result is unknown: unable to determine result from the the returned information");
		}
	}
}
