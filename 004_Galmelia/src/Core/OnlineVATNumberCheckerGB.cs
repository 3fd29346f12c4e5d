/*
 * Checks a GB VAT number by driving an HMRC web form in two steps: a GET of the form page to
 * collect session cookies and a form token, then a POST of the number, with the returned HTML read
 * to decide the outcome. CheckVATNumberOnline calls SubmitVATNumberToWebsite and passes its HTML
 * to GetCheckResult, and any exception along the way becomes a checkError result. One
 * CookieContainer links the GET and the POST. The constructor chosen decides whether a requester
 * number is stored, and that selects which form body is posted.
 */
using Galmelia.Core.BaseClasses;
using Galmelia.Core.Enums;
using System;
using System.Linq;
using System.Net;
using System.IO;
using System.Data.SqlClient;

namespace Galmelia.Core
{
    /// <summary>
    /// This class can check a GB VAT number online via the HMRC VAT website.
    /// </summary>
    public class OnlineVATNumberCheckerGB : VATNumberCheckerBase
    {
        /// <summary>
        /// The same address is used for the GET that fetches the form and for the POST that submits
        /// it.
        /// </summary>
        string m_WebsiteAddress = "https://www.tax.service.gov.uk/check-vat-number/enter-vat-details";


        /// <summary>
        /// These two values go into the form body as fields named Accept and Authorization, not as
        /// HTTP headers.
        /// </summary>
        string access_token = "Bearer <ACCESS_TOKEN>";
        string accept = "";


        /// <summary>
        /// Name of the hidden field read from the first page's HTML; its value is posted back as
        /// csrfToken.
        /// </summary>
        private string hiddenFieldName = "csrfToken";


        VATNumber checkVATNumber;
        /// <summary>
        /// Stays null when the one-argument constructor is used, which makes the POST body leave
        /// out the requester field.
        /// </summary>
        VATNumber requesterVATNumber;



        /// <summary>
        /// The base constructor receives the argument before these checks run; a null or non-GB
        /// number then throws, so no instance is created.
        /// </summary>
        public OnlineVATNumberCheckerGB(VATNumber checkVATNumber)
            : base(checkVATNumber)
        {

            if (checkVATNumber == null)
                throw new ArgumentNullException("checkVATNumber");

            if (checkVATNumber.VATNrCountry.Value != CountryValue.laGB)
                throw new ArgumentException("OnlineVATNumberCheckerGB can only check GB VAT numbers");

            this.checkVATNumber = checkVATNumber;
            requesterVATNumber = null;
        }

        /// <summary>
        /// Both numbers must be non-null and GB, checked in order, so the first failing check
        /// decides which exception is thrown.
        /// </summary>
        public OnlineVATNumberCheckerGB(VATNumber checkVATNumber, VATNumber requesterVATNumber)
            : base(checkVATNumber)
        {
            if (checkVATNumber == null)
                throw new ArgumentNullException("checkVATNumber");

            if (requesterVATNumber == null)
                throw new ArgumentNullException("check requesterVATNumber");

            if (checkVATNumber.VATNrCountry.Value != CountryValue.laGB)
                throw new ArgumentException("OnlineVATNumberCheckerGB can only check GB VAT numbers");

            if (requesterVATNumber.VATNrCountry.Value != CountryValue.laGB)
                throw new ArgumentException("OnlineVATNumberCheckerGB needs requester to have GB VAT number");

            this.checkVATNumber = checkVATNumber;
            this.requesterVATNumber = requesterVATNumber;


        }

        /// <summary>
        /// Failures are not thrown to the caller: network errors, parsing errors from missing
        /// markers and any other exception all return checkError with the exception's message.
        /// </summary>
        public VATNumberCheckResult CheckVATNumberOnline()
        {
            try
            {

                string checkResult = SubmitVATNumberToWebsite(this.m_checkVATNumber.VATNrNumber);
                return GetCheckResult(checkResult);
            }
            catch (System.Exception ex)
            {
                return new VATNumberCheckResult(VATNumberCheckResultType.checkError, ex.Message);
            }


        }
        #region " Wed Site Interaction"


        /// <summary>
        /// This Functions Submit the form to the URL
        /// </summary>
        /// <param name="vatNumber"></param>
        /// <returns></returns>
        private string SubmitVATNumberToWebsite(string vatNumber)
        {
            //---first we need to get the csrf token that is exsiting on the website set different cookies before

            CookieContainer cookies = new CookieContainer();
            // This GET loads the form so the response can set its cookies in the container and
            // supply the token.
            HttpWebRequest requestFirstPage = (HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
            requestFirstPage.CookieContainer = cookies;
            requestFirstPage.KeepAlive = true;
            requestFirstPage.ContentType = "application/x-www-form-urlencoded";
            requestFirstPage.Method = "GET";
            Stream streamResponseFirstPage = requestFirstPage.GetResponse().GetResponseStream();
            string responseSourceCodeFirstPage = String.Empty;
            using (StreamReader srFisrtPage = new StreamReader(streamResponseFirstPage))
            {
                responseSourceCodeFirstPage = srFisrtPage.ReadToEnd();
            }
            var csrftoken = ExtractViewState(responseSourceCodeFirstPage, hiddenFieldName);


            string postString;
            // A requester adds a requester field; string.Format inserts it through its ToString
            // result.
            if (requesterVATNumber == null)
            {
                postString = string.Format("csrfToken={0}&target={1}&Accept={2}&Authorization={3}",
                    csrftoken, vatNumber, accept, access_token);
            }
            else
            {
                postString = string.Format("csrfToken={0}&target={1}&requester={2}&Accept={3}&Authorization={4}",
                    csrftoken, vatNumber, requesterVATNumber, accept, access_token);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_WebsiteAddress);
            request.KeepAlive = true;
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            // The same container sends the cookies set by the GET response along with the POST,
            // keeping both requests in one session.
            request.CookieContainer = cookies;
            StreamWriter stOut = new StreamWriter(request.GetRequestStream());
            stOut.Write(postString);
            // Closing the writer flushes the body into the request stream, so it must happen
            // before GetResponse is called.
            stOut.Close();

            Stream streamResponse = request.GetResponse().GetResponseStream();
            string responseSourceCode = String.Empty;
            using (StreamReader sr = new StreamReader(streamResponse))
            {
                responseSourceCode = sr.ReadToEnd();
            }
            // The raw HTML of the result page is returned for GetCheckResult to inspect.
            return responseSourceCode;
        }


        /// <summary>
        /// This function checks the result If the VAT number submittted is sucessfull or not
        /// </summary>
        /// <param name="checkResultInHtml"></param>
        /// <returns></returns>
        private VATNumberCheckResult GetCheckResult(string checkResultInHtml)
        {
            // Three outcomes: no confirmation panel gives rejected; a panel whose title contains
            // the valid-number phrase gives approved; a panel without it falls through to
            // checkError. Because the test is greater than zero, a marker at position 0 counts as
            // absent.
            if (checkResultInHtml.IndexOf(@"<div class=""govuk-panel govuk-panel--confirmation"">") > 0)
            {
                //---the panel title holds the outcome of the check
                int GetresulPanelTitleIndex = checkResultInHtml.IndexOf(@"<h1 class=""govuk-panel__title"">");
                // The title runs from its opening tag up to the closing h1; if the tag is missing,
                // IndexOf gives -1, Substring throws, and the caller's catch reports checkError.
                string GetresulPanelTitleString = checkResultInHtml.Substring(GetresulPanelTitleIndex);
                GetresulPanelTitleString = GetresulPanelTitleString.Substring(0, GetresulPanelTitleString.IndexOf("</h1>"));

                //---also returns the TAXpayer Name and address

                int GetRegAddressIndex = checkResultInHtml.IndexOf(@"<h3 class=""govuk-heading-s"">Registered business address</h3>");
                string GetRegAddressString = checkResultInHtml.Substring(GetRegAddressIndex);
                // Cut at the first closing paragraph tag after the address heading; a missing
                // heading throws the same way as the title.
                GetRegAddressString = GetRegAddressString.Substring(0, GetRegAddressString.IndexOf("</p>"));

                //---if the title and the address are present and the title confirms a valid number
                //---then return approved otherwise the result is unknown

                if (GetresulPanelTitleString != string.Empty && GetRegAddressString != string.Empty &&
                    GetresulPanelTitleString.IndexOf("Valid UK VAT number") > 0)
                {
                    return new VATNumberCheckResult(VATNumberCheckResultType.approved);
                }
            }
            else
            {
                return new VATNumberCheckResult(VATNumberCheckResultType.rejected);
            }
            // Reached only when the confirmation panel was found but the title did not confirm a
            // valid number.
            return new VATNumberCheckResult(VATNumberCheckResultType.checkError, "Check result is unknown: unable to determine result from the the returned information");
        }

        #endregion


    }
}
