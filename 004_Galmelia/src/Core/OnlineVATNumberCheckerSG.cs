/*
 * Checks a laSG VAT number by driving a search page over HTTP. A GET fetches the page and its view
 * state, and a POST sends the number as the search keyword with the same cookie container. The
 * returned HTML is then read at its record count label. CheckVATNumberOnline turns that page into
 * approved, rejected or checkError, and it reports any caught exception as checkError with the
 * exception's message. StartCheckVATNumberOnline runs the same check on a thread-pool thread and
 * delivers the result through OnCheckResult, so handlers must be attached before it is started.
 */
using System;
using System.IO;
using System.Net;
using Galmelia.Core.BaseClasses;
using Galmelia.Core.Interfaces;

namespace Galmelia.Core
{
    public class OnlineVATNumberCheckerSG : VATNumberCheckerBase, IOnlineVATNumberChecker
    {
		private string m_WebsiteAddress = "https://mytax.iras.gov.sg/ESVWeb/default.aspx?target=GSTListingSearch";

		public OnlineVATNumberCheckerSG(VATNumber checkVATNumber)
			:
		    base(checkVATNumber)
		{
			// These guards run only after base(checkVATNumber) has already received the argument.
			// The country check throws ArgumentException for any number that is not laSG.
			if (checkVATNumber == null) throw new System.ArgumentNullException("checkVATNumber");
			if (checkVATNumber.VATNrCountry.Value != Galmelia.Core.Enums.CountryValue.laSG) throw new System.ArgumentException("OnlineVATNumberCheckerSG can only check SG VAT numbers");	}

		// Submit VATNumberToWebsite returns checkResultInHtml
		private string SubmitVATNumberToWebsite(string number)
		{
			// The same CookieContainer is assigned to both the GET and the POST, so cookies set by
			// the first response are sent with the second request.
			System.Net.CookieContainer cookies = new System.Net.CookieContainer();
			HttpWebRequest webRequest = (System.Net.HttpWebRequest)(HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
			webRequest.CookieContainer = cookies;
			webRequest.KeepAlive = false;
			webRequest.Method = "GET";
			webRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; nl; rv:1.9.0.18) Gecko/2010020220 Firefox/3.0.18 (.NET CLR 3.5.30729)";

			HttpWebResponse webResponse = (System.Net.HttpWebResponse)(HttpWebResponse)webRequest.GetResponse();
			Stream responseStream = (System.IO.Stream)(Stream)webResponse.GetResponseStream();
			string checkResultInHtml = string.Empty;
			using (StreamReader sr = new StreamReader(responseStream))
			{
				checkResultInHtml = sr.ReadToEnd();
			}

			// ExtractViewState is inherited from VATNumberCheckerBase. Its result is put into the
			// form body as it is, next to the search fields.
			string viewState = ExtractViewState(checkResultInHtml);
			// The body imitates pressing Search with the search mode set to GST Registration No.
			// and the number in txtKeyword.
			string s = string.Format("__VIEWSTATE={0}&selSearchBy=GST+Registration+No.&txtKeyword={1}&btnSearch=Search", viewState, number);
			webRequest = (HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
			webRequest.KeepAlive = false;
			webRequest.ContentType = "application/x-www-form-urlencoded";
			webRequest.Method = "POST";
			webRequest.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; nl; rv:1.9.0.18) Gecko/2010020220 Firefox/3.0.18 (.NET CLR 3.5.30729)";
			webRequest.CookieContainer = cookies;

			// Closing the writer flushes the form body into the request stream, and only after
			// that is GetResponse called.
			System.IO.StreamWriter strmSender = (System.IO.StreamWriter)new StreamWriter(webRequest.GetRequestStream());
			strmSender.Write(s);
			strmSender.Close();

			System.Net.WebResponse response = (WebResponse)webRequest.GetResponse();

			responseStream = (System.IO.Stream)(Stream)response.GetResponseStream();
			checkResultInHtml = string.Empty;
			using (StreamReader sr = new StreamReader(responseStream))
			{
				checkResultInHtml = sr.ReadToEnd();
			}

			return(string) checkResultInHtml;
		}

		// GetCheckResult returns VATNumberCheckResult
		private VATNumberCheckResult GetCheckResult(string checkResultInHtml)
		{
			// Only the first character after the label tag is parsed. For example, "<span
			// id=\"lblRecordCount\">0</span>" gives 0 and rejected, while a count of 3 or 12
			// starts with a digit above 0 and gives approved.
			string searchForRecordCount = "<span id=\"lblRecordCount\">";
			int indexOfSearchText = checkResultInHtml.IndexOf(searchForRecordCount);
			// A missing label (IndexOf returns -1), a label at position 0, or a first character
			// that is not a digit all lead to the checkError result at the end.
			if (indexOfSearchText > 0)
			{
				string htmlPartFromSearchText =	checkResultInHtml.Substring(indexOfSearchText + searchForRecordCount.Length);
				//<span id="lblRecordCount">0</span>
				//<span id="lblRecordCount">1</span>
				int recordCount = -1;
				if (int.TryParse(htmlPartFromSearchText.Substring(0 , 1), out recordCount))
				{
					if (recordCount > 0)
						return(VATNumberCheckResult) new VATNumberCheckResult(VATNumberCheckResultType.approved);
					if (recordCount == 0)
						return(VATNumberCheckResult) new VATNumberCheckResult(VATNumberCheckResultType.rejected);
				}
			}
			return(VATNumberCheckResult) new VATNumberCheckResult(VATNumberCheckResultType.checkError, "Check result is unknown: unable to determine result from the the returned information");
		}
        #region IOnlineVATNumberChecker Members

        public VATNumberCheckResult CheckVATNumberOnline()
        {
            try
            {
				// m_checkVATNumber is the number held by VATNumberCheckerBase, and only its
				// VATNrNumber part is submitted to the site.
				string checkResultInHtml =  SubmitVATNumberToWebsite(m_checkVATNumber.VATNrNumber);
				return (VATNumberCheckResult)GetCheckResult(checkResultInHtml);
            }
            catch ( System.Exception ex)
            {
                return (VATNumberCheckResult)new VATNumberCheckResult(VATNumberCheckResultType.checkError
																	 , ex.Message);
            }
        }

        // CheckVATNumberOnlineAsynch
        public void StartCheckVATNumberOnline()
        {
            // Returns at once. The result arrives later through OnCheckResult, raised on a
            // thread-pool thread.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(VatNumberCheckThread));
        }

        // VatNumberCheckThread does the signalling of the result
        void VatNumberCheckThread( Object stateInfo)
        {
            VATNumberCheckResult vatCheckResult = CheckVATNumberOnline();

            // When no handler is attached, the result is computed and then discarded.
            if (m_OnCheckResult != null)
            {
                m_OnCheckResult(vatCheckResult);
            }
        }


        private Interfaces.VATNumberCheckResultEventHandler m_OnCheckResult;


        #region IOnlineVATNumberChecker Members

        /// <summary>
        /// The explicit accessors store handlers in m_OnCheckResult, which VatNumberCheckThread
        /// invokes once per started check.
        /// </summary>
        public event Interfaces.VATNumberCheckResultEventHandler OnCheckResult
        {
            add { m_OnCheckResult += value;  }
            remove { m_OnCheckResult -= value;  }
        }

        #endregion

        #endregion
    }
}
