/*
 * Turns a VAT number check into an XML result string. Each number first goes through the technical
 * check of VATNumberCheckerBase, and only a number that passes reaches a country-specific path:
 * website checkers for laZA and laSG, a technicalOnly result for laCH, and
 * OnlineVATNumberCheckerVIESSoap for every other country. Each public method hands a
 * VATNumberCheckResult to VATNumberCheckResultsToXMLConverter, so callers get XML whether the
 * number was rejected, only checked technically or checked online. Exceptions raised while
 * building a checker or converting the result are caught and returned as a rejected result. The
 * three public methods differ in whether a requester number is passed on and whether returned
 * company details are compared with the input.
 */
using System;
using System.Collections;
using System.Threading;
using Galmelia.Core.BaseClasses;

namespace Galmelia.Core
{
    /// <summary>
    /// This class manages the check on a VAT number.  
    /// If the VAT-number can not be checked with a web service, because of different countries, 
    /// a XML-string is returned with the result 'technicalOnly'
    /// </summary>
    public class OnlineVATNumberCheckManager
    {

        #region constructor

        /// <summary>
        /// constructor with result sychronizing arraylist
        /// </summary>
        public OnlineVATNumberCheckManager()
        {
            ArrayList al = new ArrayList();
            m_checkResultsSync = ArrayList.Synchronized(al);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Check a VAT number and return a string with the result
        /// </summary>
        /// <param name="checkVATNumber">Fully initialized VAT number, has to be type erCompanyVatNr</param>
        /// <returns>A XML-string with the information in this schema: VATCheckResult.xsd</returns>
        public string CheckVATNumber(VATNumber checkVATNumber)
        {
            VATNumberCheckResultType resultType;
            string details = string.Empty;
            string strResult;

            // The try covers the technical check, the checker constructors, the online call and
            // the XML conversion, so an exception in any of them ends in the rejected result of
            // the catch instead of reaching the caller.
            try
            {
                // A number that fails the technical check never reaches a web service, and its
                // value is put into the details text of the rejected result.
                if (!IsTechnicallyCorrectVATNr(checkVATNumber))
                {
                    resultType = VATNumberCheckResultType.rejected;
                    details = "Technical Check failed for VAT Number: " + checkVATNumber.VATNrValue;
                    strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
                }
                else
                {
                    // laZA and laSG go to website-based checkers, laCH gets a technicalOnly result
                    // without any online call, and all other countries go to
                    // OnlineVATNumberCheckerVIESSoap. The laZA and laSG checker constructors throw
                    // ArgumentException for a number of another country, but that cannot happen
                    // here because this switch has already selected the country.
                    switch (checkVATNumber.VATNrCountry.Value)
                    {
                        case Galmelia.Core.Enums.CountryValue.laZA:
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerZA(checkVATNumber).CheckVATNumberOnline());
                            break;
                        case Galmelia.Core.Enums.CountryValue.laSG:
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerSG(checkVATNumber).CheckVATNumberOnline());
                            break;
                        case Galmelia.Core.Enums.CountryValue.laCH:
                            resultType = VATNumberCheckResultType.technicalOnly;
                            details = "Technical Check Only for VAT Number: " + checkVATNumber.VATNrValue;
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
                            break;
                        default:
                            // The checker's result is used directly, so the caller waits until
                            // CheckVATNumberViesSoap has returned.
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerVIESSoap(checkVATNumber).CheckVATNumberViesSoap());
                            break;
                    }
                }
            }
            catch 
            {
                // Whatever failed, the caller gets a rejected XML result whose details hold only
                // the number's value and not the exception text.
                resultType = Galmelia.Core.BaseClasses.VATNumberCheckResultType.rejected;
                details = "Error creating checker base for VAT Number: " + checkVATNumber.VATNrValue;
                strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
            }
            return strResult;
        }

        /// <summary>
        /// Follows the same flow as CheckVATNumber, but both numbers must pass the technical check
        /// before any online call. Only the OnlineVATNumberCheckerVIESSoap branch receives the
        /// requester number; the laZA, laSG and laCH branches ignore it.
        /// </summary>
        public string CheckVATNumberWithRequesterVATNumber(VATNumber checkVATNumber, VATNumber requesterVATNumber)
        {
            VATNumberCheckResultType resultType;
            string details = string.Empty;
            string strResult;

            try
            {
                // The early returns skip the switch. A checked number that fails stops the method
                // before the requester number is examined, so only one rejected result is ever
                // produced.
                if (!IsTechnicallyCorrectVATNr(checkVATNumber))
                {
                    resultType = VATNumberCheckResultType.rejected;
                    details = "Technical Check failed for VAT Number: " + checkVATNumber.VATNrValue;
                    strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
                    return strResult;
                }

                if (!IsTechnicallyCorrectVATNr(requesterVATNumber))
                {
                    resultType = VATNumberCheckResultType.rejected;
                    details = "Technical Check failed for VAT Number: " + checkVATNumber.VATNrValue;
                    strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
                    return strResult;
                }

                switch (checkVATNumber.VATNrCountry.Value)
                {
                    case Galmelia.Core.Enums.CountryValue.laZA:
                        strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerZA(checkVATNumber).CheckVATNumberOnline());
                        break;
                    case Galmelia.Core.Enums.CountryValue.laSG:
                        strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerSG(checkVATNumber).CheckVATNumberOnline());
                        break;
                    case Galmelia.Core.Enums.CountryValue.laCH:
                        resultType = VATNumberCheckResultType.technicalOnly;
                        details = "Technical Check Only for VAT Number: " + checkVATNumber.VATNrValue;
                        strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
                        break;
                    default:
                        strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new OnlineVATNumberCheckerVIESSoap(checkVATNumber, requesterVATNumber).CheckVATNumberViesSoap());
                        break;
                }
            }
            catch (Exception)
            {
                // Unlike CheckVATNumber_And_Details, this catch drops the exception message and
                // puts only the checked number's value into the details.
                resultType = Galmelia.Core.BaseClasses.VATNumberCheckResultType.rejected;
                details = "Error creating checker base for VAT Number: " + checkVATNumber.VATNrValue;
                strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(new VATNumberCheckResult(resultType, details));
            }
            return strResult;
        }

        /// <summary>
        /// Checks the VAT number and the details of the company
        /// </summary>
        /// <param name="toCheckVATNumber">Fully initialized VAT number with details</param>
        /// <returns>A XML-string with the information in this schema: VATCheckResult.xsd</returns>
        public string CheckVATNumber_And_Details(VATNumber toCheckVATNumber)
        {
            // Every path below, including the catch, assigns strResult, so the empty start value
            // is never returned.
            string strResult = string.Empty;

            checkerList = new ArrayList();
            try
            {
                // Calls CheckVATNumberTechnically on a local VATNumberCheckerBase, which is the
                // same check that IsTechnicallyCorrectVATNr wraps.
                VATNumberCheckerBase vatNrChecker = new VATNumberCheckerBase(toCheckVATNumber);
                if (!vatNrChecker.CheckVATNumberTechnically())
                {
                    strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML
                        (
                            new VATNumberCheckResult
                            (
                                Galmelia.Core.BaseClasses.VATNumberCheckResultType.rejected,
                                "Technical Check failed for VAT Number: " + toCheckVATNumber.VATNrValue
                            )
                        );
                }
                else
                {
                    switch (toCheckVATNumber.VATNrCountry.Value)
                    {
                        case Galmelia.Core.Enums.CountryValue.laZA:
                            OnlineVATNumberCheckerZA onlCheckerZA = new OnlineVATNumberCheckerZA(toCheckVATNumber);
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(onlCheckerZA.CheckVATNumberOnline());
                            break;
                        case Galmelia.Core.Enums.CountryValue.laSG:
                            OnlineVATNumberCheckerSG onlCheckerSG = new OnlineVATNumberCheckerSG(toCheckVATNumber);
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(onlCheckerSG.CheckVATNumberOnline());
                            break;
                        case Galmelia.Core.Enums.CountryValue.laCH:
                            // In this method laCH gives a technicalOnly result without a details
                            // string, whereas the other two public methods add one.
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML
                            (
                                new VATNumberCheckResult
                                (
                                    Galmelia.Core.BaseClasses.VATNumberCheckResultType.technicalOnly
                                )
                            );
                            break;
                        default:
                            // Only this branch compares details. When
                            // OnlineVATNumberCheckerVIESSoap approves the number, the comparison
                            // is written into the result before conversion. Rejected and errored
                            // results are converted unchanged, and laZA and laSG results never get
                            // a comparison.
                            OnlineVATNumberCheckerVIESSoap onlCheckerVIESSoap = new OnlineVATNumberCheckerVIESSoap(toCheckVATNumber);
                            VATNumberCheckResult viesSoapResult = onlCheckerVIESSoap.CheckVATNumberViesSoap();
                            //if result approved then compare results with input
                            if (viesSoapResult.Result == Galmelia.Core.BaseClasses.VATNumberCheckResultType.approved)
                            {
								// OwnerData is dereferenced without a null check. An approved
								// result without owner data therefore raises a
								// NullReferenceException, which the catch below turns into a
								// rejected result.
								viesSoapResult.OwnerData.DetailsResult = CompareVATNumberInputAndResult.Compare_VATNumber_Input_And_Result(toCheckVATNumber, viesSoapResult);
                            }
                            strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML(viesSoapResult);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch appends ex.Message to the details, so the XML shows why creating or
                // calling the checker failed.
                strResult = VATNumberCheckResultsToXMLConverter.ConvertVATCheckResultToXML
                    (
                        new VATNumberCheckResult
                        (
                            Galmelia.Core.BaseClasses.VATNumberCheckResultType.rejected,
                            "Error creating checker base for VAT Number: " + toCheckVATNumber.VATNrValue + " Error: " + ex.Message
                        )
                    );
            }
            return strResult;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Builds a new VATNumberCheckerBase on every call, so nothing is shared between the checks
        /// of the checked number and the requester number.
        /// </summary>
        bool IsTechnicallyCorrectVATNr(VATNumber vatnr)
        {
            if (!(new VATNumberCheckerBase(vatnr).CheckVATNumberTechnically())) return false;

            return true;
        }

        #endregion

        AutoResetEvent autoEvent = new AutoResetEvent(false);

        ArrayList checkerList;
        ArrayList m_checkResultsSync;
    }
}
