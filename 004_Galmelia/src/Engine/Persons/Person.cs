/*
 * Wraps a ComPerson object so that callers can read and write a person's address, contact, bank
 * and per-country VAT settings with typed values such as Country, DeductionType and
 * VATReturnFrequency instead of raw integers. Most members forward straight to the wrapped object,
 * which holds the data. This class itself keeps only Code, taken from XML in SetXML, and a sorted
 * list of VAT numbers that the VAT setters maintain. Per-country data is addressed by casting
 * Country.Value to int, and per-state nexus data by a US state abbreviation. EqualObjects and
 * Assign walk every CountryValue except laNoCountry and every USStateValue except usNoUSState to
 * compare or copy those tables member by member.
 */
using System;
using System.Collections.Generic;

using IvatServer;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using Galmelia.Core;
using Galmelia.Engine.Persons.Enums;
using Galmelia.Core.Enums;
using Galmelia.Common;
using System.Configuration;
using System.IO;

namespace Galmelia.Engine.Persons
{
    public class Person
    {
        /// <summary>
        /// Holds all person data that the members below read and write. The constructor creates it
        /// and SetComPerson replaces it. GetComPerson hands out the same reference, so writes
        /// through either side are seen by the other.
        /// </summary>
        private ComPerson ComPerson;

        /// <summary>
        /// Creates a fresh wrapped object, points it at a language folder when one is configured,
        /// and then clears the MOSS country. Both steps apply only to this constructor-built
        /// object; an object passed in later through SetComPerson gets neither.
        /// </summary>
        public Person()
        {
            
            // AppSettings.Get returns null when the WebFolder key is missing, and the
            // IsNullOrEmpty check below treats that the same as an empty setting.
            String strLanguageFolder = ConfigurationManager.AppSettings.Get("WebFolder");
            ComPerson = new ComPersonClass();
            // The language path is passed on only when the setting is present and names an
            // existing directory. The status written to iRetval is not read.
            if (!String.IsNullOrEmpty(strLanguageFolder) && Directory.Exists(strLanguageFolder))
            {
                int iRetval;
                ComPerson.SetLanguagePath(strLanguageFolder, out iRetval);
            }
            // This goes through the MOSSCountry setter, so it writes the ISO code of laNoCountry
            // into person field 31 of the new wrapped object.
            MOSSCountry = new Country(CountryValue.laNoCountry);
        }
        /// <summary>
        /// Filled only by SetXML from the /Person/PersonalInfo/Code node. It is not stored in the
        /// wrapped object, not compared by EqualObjects and not copied by Assign.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Swaps the backing object without touching Code or m_VatNumbers. The internal VAT number
        /// list therefore keeps describing numbers set before the swap until the VAT setters are
        /// called again.
        /// </summary>
        public void SetComPerson(ComPerson ComPersonValue)
        {
            ComPerson = ComPersonValue;
        }
        /// <summary>
        /// Builds a VATNumberInfo for one country from the wrapped object's extended VAT record. It
        /// always returns an object, even for a country with no number, and CountryUsed tells the
        /// caller whether the record counts. GetVATNumbers, EqualObjects and Assign depend on that
        /// non-null result.
        /// </summary>
        public VATNumberInfo GetVATNumberInfo(int CountryValue)
        {
            Country aCountry = new Country((Galmelia.Core.Enums.CountryValue)CountryValue);
            VATNumberInfo aVATNumberInfo = new VATNumberInfo();
            
            int VATTypeValue;
            int FiscalUnity;
            int CountryUsed;
            string VATNumberStr;
            string ReferenceName;
            string ReferenceStreetAndNumber;
            string ReferenceZIPCodeAndCity;
            string ReferenceCountry;
            string TaxNumber;
            // The tenth out value lands in CountryUsed and is read below as a flag rather than as
            // a status code.
            ComPerson.GetVATNumberEx(CountryValue, out VATTypeValue, out VATNumberStr,
                                     out ReferenceName, out ReferenceStreetAndNumber, out ReferenceZIPCodeAndCity,
                                     out ReferenceCountry, out TaxNumber, out FiscalUnity,out CountryUsed);

            VATNumber aVATNumber=null;
            // Any exception from the VATNumber constructor is swallowed, including one for a null
            // or malformed string. aVATNumber then stays null, while the name, address and tax
            // fields are still filled.
            try
            {
                aVATNumber = new VATNumber(VATNumberStr);
            }
            catch { }
            // Example: a final out value of 0 together with a returned number string gives
            // CountryUsed true. A final value of 1, or a null string, gives false.
            aVATNumberInfo.CountryUsed = ((CountryUsed!=1) && (VATNumberStr!=null));
            aVATNumberInfo.Country = aCountry;
            aVATNumberInfo.VATRegistrationNumber.Assign(aVATNumber);
            aVATNumberInfo.VATNumberType = new VATNumberType((Galmelia.Core.Enums.VATNumberTypeValue)VATTypeValue);
            aVATNumberInfo.Name = ReferenceName;
            aVATNumberInfo.Address1 = ReferenceStreetAndNumber;
            aVATNumberInfo.Address2 = ReferenceZIPCodeAndCity;
            aVATNumberInfo.Address3 = ReferenceCountry;
            aVATNumberInfo.TaxNumber = TaxNumber;
            // Only the integer 1 counts as a fiscal unity; 0, 2 or -1 all map to false.
            if (FiscalUnity == 1)
                aVATNumberInfo.FiscalUnity = true;
            else aVATNumberInfo.FiscalUnity = false;
            
           

            return aVATNumberInfo;
        }

        /// <summary>
        /// Performs the same read as GetVATNumberInfo but returns null instead of an object when
        /// the country is not used. It also returns null when anything in the try block throws.
        /// Callers must therefore check for null, and any object it does return has CountryUsed set
        /// to true.
        /// </summary>
        public VATNumberInfo GetVATNumberInfo2(int CountryValue)
        {
            try
            {
                Country aCountry = new Country((Galmelia.Core.Enums.CountryValue)CountryValue);

                int VATTypeValue;
                string VATNumber;
                string Name;
                string Address1;
                string Address2;
                string Address3;
                string TaxNumber;
                int FiscalUnity;
                int CountryUsed;
                ComPerson.GetVATNumberEx(CountryValue, out VATTypeValue, out VATNumber,
                                         out Name, out Address1, out Address2,
                                         out Address3, out TaxNumber, 
                                         out FiscalUnity,out CountryUsed);
                // Applies the same rule as GetVATNumberInfo: the final out value must differ from
                // 1 and a number string must have come back.
                if ((CountryUsed!=1) && (VATNumber!=null))
                {
                    VATNumber aVATNumber = null;
                    try
                    {
                        aVATNumber = new VATNumber(VATNumber);
                    }
                    catch { }
                    VATNumberInfo aVATNumberInfo = new VATNumberInfo();
                    aVATNumberInfo.CountryUsed = true;
                    aVATNumberInfo.Country = aCountry;
                    aVATNumberInfo.VATRegistrationNumber.Assign(aVATNumber);
                    aVATNumberInfo.VATNumberType = new VATNumberType((Galmelia.Core.Enums.VATNumberTypeValue)VATTypeValue);
                    aVATNumberInfo.Name = Name;
                    aVATNumberInfo.Address1 = Address1;
                    aVATNumberInfo.Address2 = Address2;
                    aVATNumberInfo.Address3 = Address3;
                    aVATNumberInfo.TaxNumber = TaxNumber;
                    if (FiscalUnity == 1)
                        aVATNumberInfo.FiscalUnity = true;
                    else aVATNumberInfo.FiscalUnity = false;
                    return aVATNumberInfo;
                }
                return null;
            }
            catch  { 
                // Any exception raised inside the try block reaches the caller as a null result
                // rather than being rethrown.
                return null;
            }
        }
        
        /// <summary>
        /// Returns the live backing object itself, so callers can reach members of it that this
        /// class does not wrap.
        /// </summary>
        public ComPerson GetComPerson()
        {
            return ComPerson;
        }
        /// <summary>
        /// Like the other string properties below, this forwards to the matching Get or Set call
        /// and discards the status written to iRetVal. The getter returns whatever the wrapped
        /// object placed in the out string.
        /// </summary>
        public string City
        {
            get
            {
                string CityValue;
                int iRetVal;
                ComPerson.GetCity(out CityValue, out iRetVal);
                return CityValue;
            }
            set
            {
                int iRetVal;
                ComPerson.SetCity(value, out iRetVal);
            }
        }
        public string PersonName
        {
            get
            {
                string _PersonName;
                int iRetVal;
                ComPerson.GetPersonName(out _PersonName, out iRetVal);
                return _PersonName;
            }
            set
            {
                int iRetVal;
                ComPerson.SetPersonName(value, out iRetVal);
            }
        }
        public string StreetAndNumber
        {
            get
            {
                string _StreetAndNumber;
                int iRetVal;
                ComPerson.GetStreetAndNumber(out _StreetAndNumber, out iRetVal);
                return _StreetAndNumber;
            }
            set
            {
                int iRetVal;
                ComPerson.SetStreetAndNumber(value, out iRetVal);
            }
        }
        public string ZIP
        {
            get
            {
                string _ZIP;
                int iRetVal;
                ComPerson.GetZIP(out _ZIP, out iRetVal);
                return _ZIP;
            }
            set
            {
                int iRetVal;
                ComPerson.SetZIP(value, out iRetVal);
            }
        }
        public string BancAccountNumber
        {
            get
            {
                string AccountNumber;
                int iRetVal;
                ComPerson.GetBancAccountNumber(out AccountNumber, out iRetVal);
                return AccountNumber;
            }
            set
            {
                int iRetVal;
                ComPerson.SetBancAccountNumber(value, out iRetVal);
            }
        }

        /// <summary>
        /// The chosen VAT number is stored as an integer country value. The getter casts it back to
        /// CountryValue without a range check, so an integer with no matching enum member still
        /// yields a Country carrying that raw number.
        /// </summary>
        public Country ChosenVATNumber
        {
            get
            {
                Country aCountry = new Country(CountryValue.laNoCountry);
                int iRetVal;
                int ChosenVATNumberValue;
                ComPerson.GetChosenVATNumber(out ChosenVATNumberValue, out iRetVal);
                aCountry.Value = (CountryValue)ChosenVATNumberValue;
                return aCountry;
            }
            set
            {
                Country aCountry = value;
                int iRetVal;
                int ChosenVATNumberValue = (int)aCountry.Value;
                ComPerson.SetChosenVATNumber(ChosenVATNumberValue, out iRetVal);
            }
        }
        /// <summary>
        /// Uses the same integer round trip as ChosenVATNumber, here for the person's own country.
        /// </summary>
        public Country Country
        {
            get
            {
                Country aCountry = new Country(CountryValue.laNoCountry);
                int iRetVal;
                int CountryNumber;
                ComPerson.GetCountry(out CountryNumber, out iRetVal);
                aCountry.Value = (CountryValue)CountryNumber;
                return aCountry;
            }
            set
            {
                Country aCountry = value;
                int iRetVal;
                int CountryValue = (int)aCountry.Value;
                ComPerson.SetCountry(CountryValue, out iRetVal);
            }
        }
        /// <summary>
        /// Unlike Country, the MOSS country is stored as an ISO code string in generic person field
        /// 31 rather than as an integer. An empty or null field reads back as laNoCountry, and any
        /// other value goes through Country's ISO-code constructor. The setter stores whatever
        /// GetISOCode returns.
        /// </summary>
        public Country MOSSCountry
        {
            get
            {
                Country aCountry = new Country(CountryValue.laNoCountry);
                string CountryISOCode;
                ComPerson.GetPersonField(31, out CountryISOCode);
                if (String.IsNullOrEmpty(CountryISOCode))
                    return new Country(CountryValue.laNoCountry);
                return new Country(CountryISOCode);
            }
            set
            {
                Country aCountry = value;
                string CountryISOCode = aCountry.GetISOCode();
                ComPerson.SetPersonField(31, CountryISOCode);
            }
        }
        /// <summary>
        /// Per-country setters such as this one pass the country as its integer value and the
        /// wrapper's Value as an integer, so neither argument may be null.
        /// </summary>
        public void SetDeductionType(Country Country, DeductionType Value)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.SetDeductionType(CountryValue, (int)Value.Value, out iRetVal);
        }
        public String Email
        {
            get
            {
                string _Email;
                int iRetVal;
                ComPerson.GetEmail(out _Email, out iRetVal);
                return _Email;
            }
            set
            {
                int iRetVal;
                ComPerson.SetEmail(value, out iRetVal);
            }
        }
        public String IBAN
        {
            get
            {
                string _IBAN;
                int iRetVal;
                ComPerson.GetIBAN(out _IBAN, out iRetVal);
                return _IBAN;
            }
            set
            {
                int iRetVal;
                ComPerson.SetIBAN(value, out iRetVal);
            }
        }

        public String BIC
        {
            get
            {
                string _BIC;
                int iRetVal;
                ComPerson.GetBIC(out _BIC, out iRetVal);
                return _BIC;
            }
            set
            {
                int iRetVal;
                ComPerson.SetBIC(value, out iRetVal);
            }
        }

        public String ContactPerson
        {
            get
            {
                string _ContactPerson;
                int iRetVal;
                ComPerson.GetContactPerson(out _ContactPerson, out iRetVal);
                return _ContactPerson;
            }
            set
            {
                int iRetVal;
                ComPerson.SetContactPerson(value, out iRetVal);
            }
        }
        public String FaxNumber
        {
            get
            {
                string _FaxNumber;
                int iRetVal;
                ComPerson.GetFaxNumber(out _FaxNumber, out iRetVal);
                return _FaxNumber;
            }
            set
            {
                int iRetVal;
                ComPerson.SetFaxNumber(value, out iRetVal);
            }
        }
        /// <summary>
        /// The rate is passed through as a double with no range check in this method.
        /// </summary>
        public void SetFixedDeductionRate(Country Country, double Rate)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.SetFixedDeductionRate(CountryValue, Rate, out iRetVal);
        }
        public String RegisterOfCommerce
        {
            get
            {
                string _RegisterOfCommerce;
                int iRetVal;
                ComPerson.GetRegisterOfCommerce(out _RegisterOfCommerce, out iRetVal);
                return _RegisterOfCommerce;
            }
            set
            {
                int iRetVal;
                ComPerson.SetRegisterOfCommerce(value, out iRetVal);
            }
        }
        public String TelephoneNumber
        {
            get
            {
                string _TelephoneNumber;
                int iRetVal;
                ComPerson.GetTelephoneNumber(out _TelephoneNumber, out iRetVal);
                return _TelephoneNumber;
            }
            set
            {
                int iRetVal;
                ComPerson.SetTelephoneNumber(value, out iRetVal);
            }
        }
        /// <summary>
        /// The bool is stored as 1 or 0, and GetTreshold reads back true only for exactly 1.
        /// </summary>
        public void SetTreshold(Country Country, bool TresholdReached)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            if (TresholdReached)
                ComPerson.SetTreshold(CountryValue, 1, out iRetVal);
            else
                ComPerson.SetTreshold(CountryValue, 0, out iRetVal);
        }

        /// <summary>
        /// Writes the basic VAT record for one country and then mirrors the number into
        /// m_VatNumbers. The wrapped write happens first, so if building a VATNumber for the
        /// internal list throws, the wrapped object already holds the new value.
        /// </summary>
        public void SetVATNumber(Country Country, int VATNumberType, string VATNumber, 
            string ReferenceName, string ReferenceAddressItem1, string ReferenceAddressItem2,
            string ReferenceAddressItem3, string TaxNumber)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.SetVATNumber(CountryValue, VATNumberType, VATNumber,
                                    ReferenceName, ReferenceAddressItem1, ReferenceAddressItem2,
                                    ReferenceAddressItem3, TaxNumber, out iRetVal);
            SetVATNumberToInternalList(Country, VATNumber); 
        }
        public void SetOption(Country Country, bool Option)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            if (Option)
                ComPerson.SetOption(CountryValue, 1, out iRetVal);
            else
                ComPerson.SetOption(CountryValue, 0, out iRetVal);
        }

        /// <summary>
        /// The stored integer is cast to DeductionTypeValue without checking that it names a
        /// member.
        /// </summary>
        public DeductionType GetDeductionType(Country Country)
        {
            int iRetVal;
            int DeductionType;
            int CountryValue = (int)Country.Value;
            
            ComPerson.GetDeductionType(CountryValue, out DeductionType, out iRetVal);
            return new DeductionType((DeductionTypeValue)DeductionType);
        }
         
        public double GetFixedDeductionRate(Country Country)
        {
            int iRetVal;
            double FixedDeductionRate;
            int CountryValue = (int)Country.Value;
            ComPerson.GetFixedDeductionRate(CountryValue, out FixedDeductionRate, out iRetVal);
            return FixedDeductionRate;
        }
        public void GetVATNumber(Country Country, out int VATNumberType, out string VATNumber,
            out string ReferenceName1, out string ReferenceAddressItem1, out string ReferenceAddressItem2,
            out string ReferenceAddressItem3, out string TaxNumber)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.GetVATNumber(CountryValue,out VATNumberType, out VATNumber,
                                    out ReferenceName1, out ReferenceAddressItem1, out ReferenceAddressItem2,
                                    out ReferenceAddressItem3, out TaxNumber, out iRetVal);
        }
        /// <summary>
        /// Any stored value other than 1, such as 0 or 2, reads as false.
        /// </summary>
        public bool GetOption(Country Country)
        {
            int RetVal;
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.GetOption(CountryValue, out RetVal,out iRetVal);
            return RetVal==1;
        }
        public bool GetTreshold(Country Country)
        {
            int RetVal;
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.GetTreshold(CountryValue, out RetVal, out iRetVal);
            return RetVal==1;
        }
        /// <summary>
        /// This property is write-only, with no getter, so Assign and EqualObjects neither copy nor
        /// compare it.
        /// </summary>
        public int EnginePerson
        {
            set {
                int iRetVal;
                ComPerson.SetEnginePerson(value,out iRetVal);
            }
        }
        /// <summary>
        /// The type is read and written as the integer Value of SpecialInfo, and EqualObjects
        /// compares two of these with Equals.
        /// </summary>
        public SpecialInfo PersonType
        {
            get
            {
                int SpecialInfoValue;
                int iRetVal;
                ComPerson.GetPersonType(out SpecialInfoValue, out iRetVal);
                return new SpecialInfo((SpecialInfoValue)SpecialInfoValue);
            }
            set
            {
                int iRetVal;
               
                ComPerson.SetPersonType((int)value.Value, out iRetVal);
            }
        }
        public void SetMixedDeductionType(Country Country, MixedDeductionType DeductionType)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.SetMixedDeductionType(CountryValue, (int)DeductionType.Value, out iRetVal);
        }
        public MixedDeductionType GetMixedDeductionType(Country Country)
        {
            int iRetVal;
            int DeductionType;
            int CountryValue = (int)Country.Value;
            
            ComPerson.GetMixedDeductionType(CountryValue, out DeductionType, out iRetVal);
            return new MixedDeductionType((MixedDeductionTypeValue)DeductionType);
        }
        /// <summary>
        /// PersonID is the first field EqualObjects compares. Assign copies it only near the end,
        /// after the per-country tables.
        /// </summary>
        public int PersonID
        {
            get
            {
                int _PersonID;
                int iRetVal;
                ComPerson.GetPersonID(out _PersonID, out iRetVal);
                return _PersonID;
            }
            set
            {
                int iRetVal;
                ComPerson.SetPersonID(value, out iRetVal);
            }
        }
        //starttime
        public DateTime GetStartDate()
        {
            int iRetval;
            int month;
            int day;
            int year;
            ComPerson.GetStartDate(out day, out month, out year, out iRetval);
            // The DateTime constructor throws ArgumentOutOfRangeException when the stored parts do
            // not form a valid date, for example day 0 or month 13. That exception reaches
            // EqualObjects and Assign, both of which call this method.
            DateTime date = new DateTime(year, month, day);
            return date;
        }


        /// <summary>
        /// Only the day, month and year are stored. The time of day in startDate is dropped, so
        /// GetStartDate returns midnight of that date.
        /// </summary>
        public void SetStartDate(DateTime startDate)
        {
            int iRetVal;
            ComPerson.SetStartDate(startDate.Day, startDate.Month, startDate.Year, out iRetVal);
        }

        /// <summary>
        /// Maps the stored integer to a bool: 1 gives true, while 0 and every other value give
        /// false. The status in retVal is not read.
        /// </summary>
        public bool GetAllVATInfoAvailable()
        {
            int result;
            int retVal;
            ComPerson.GetAllVATInfoAvailable(out result,out retVal);
            switch(result)
            {                
                case 0:
                    return false;
                case 1:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Passes 1 for true and 0 for false; the status in RetVal is not read.
        /// </summary>
        public void SetAllFieldsEnabledStatus(bool enabled)
        {
            int RetVal;
            if (enabled==true)
                ComPerson.SetAllFieldsEnabledStatus(1, out RetVal);
            else
                ComPerson.SetAllFieldsEnabledStatus(0, out RetVal);
        }

        /// <summary>
        /// Writes the same value that AllVATInfoAvailable exposes as a raw integer, restricted here
        /// to 0 or 1.
        /// </summary>
        public void SetAllVATInfoAvailable(bool infoIsAvailable)
        {
            int RetVal;
            if (infoIsAvailable == true)
                ComPerson.SetAllVATInfoAvailable(1, out RetVal);
            else
                ComPerson.SetAllVATInfoAvailable(0, out RetVal);
        }

        /// <summary>
        /// Uses the same integer country round trip as Country, here for the country of a fixed
        /// establishment.
        /// </summary>
        public Country CountryUsedFixedEstablishment
        {
            get
            {
                Country aCountry = new Country(CountryValue.laNoCountry);
                int iRetVal;
                int CountryNumber;
                ComPerson.GetCountryUsedFixedEstablishment(out CountryNumber, out iRetVal);
                aCountry.Value = (CountryValue)CountryNumber;
                return aCountry;
            }
            set
            {
                Country aCountry = value;
                int iRetVal;
                int CountryValue = (int)aCountry.Value;
                ComPerson.SetCountryUsedFixedEstablishment(CountryValue, out iRetVal);
            }
        }

        /// <summary>
        /// Gives a raw integer view of the value that GetAllVATInfoAvailable reduces to a bool.
        /// Assign copies through this property, so a stored value other than 0 or 1 survives the
        /// copy unchanged.
        /// </summary>
        public int AllVATInfoAvailable
        {
            get
            {
                int AllVATInfoAvailableValue;
                int iRetVal;
                ComPerson.GetAllVATInfoAvailable(out AllVATInfoAvailableValue, out iRetVal);
                return AllVATInfoAvailableValue;
            }
            set
            {
                int iRetVal;
                ComPerson.SetAllVATInfoAvailable(value, out iRetVal);
            }
        }

        /// <summary>
        /// Uses the same integer round trip as ChosenVATNumber, kept separately for triangulation.
        /// </summary>
        public Country ChosenVATNumberForTriangulation
        {
            get
            {
                Country aCountry = new Country(CountryValue.laNoCountry);
                int iRetVal;
                int ChosenVATNumberValue;
                ComPerson.GetChosenVATNumberForTriangulation(out ChosenVATNumberValue, out iRetVal);
                aCountry.Value = (CountryValue)ChosenVATNumberValue;
                return aCountry;
            }
            set
            {
                Country aCountry = value;
                int iRetVal;
                int ChosenVATNumberValue = (int)aCountry.Value;
                ComPerson.SetChosenVATNumberForTriangulation(ChosenVATNumberValue, out iRetVal);
            }
        }
        /// <summary>
        /// Returns true only when the wrapped object reports exactly 1 for this country and
        /// special-info pair. If the call throws, the exception is caught and the answer is false.
        /// </summary>
        public bool Get_IsPersonTypePerLand(Country aCountry, SpecialInfoPerCountry aSpecialInfoPerCountry)
        {
            int value = 0;
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            try
            {
                ComPerson.GetIsPersonTypePerCountry(CountryValue, (int)aSpecialInfoPerCountry.Value, out value, out iRetVal);
            }
            catch (Exception)
            {
                return false;
            }
            return (value==1);

        }
        /// <summary>
        /// This call takes no flag value. Get_IsPersonTypePerLand reads back a 0 or 1 answer for
        /// the same country and special-info pair.
        /// </summary>
        public void Set_PersonTypePerCountry(Country aCountry, SpecialInfoPerCountry aSpecialInfoPerCountry)
        {
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            ComPerson.SetIsPersonTypePerCountry(CountryValue, (int)aSpecialInfoPerCountry.Value,
                                                out iRetVal);
        }

        /// <summary>
        /// Returns the raw per-country integer, which EqualObjects compares and Assign copies. The
        /// individual pairs set through Set_PersonTypePerCountry are not compared or copied
        /// separately.
        /// </summary>
        public int GetNumberPersonTypePerCountry(Country aCountry)
        {
            int value;
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            ComPerson.GetPersonTypePerCountry(CountryValue,out value, out iRetVal);
            return value;

        }
        public void SetNumberPersonTypePerCountry(Country aCountry, int specialInfoNumber)
        {
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            ComPerson.SetPersonTypePerCountry(CountryValue, specialInfoNumber,
                                                out iRetVal);
        }
        /// <summary>
        /// Only the wrapped object's per-country entries are cleared; m_VatNumbers and Code are
        /// left as they are.
        /// </summary>
        public void ClearPersonTypePerCountry(Country aCountry)
        {
            
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            ComPerson.ClearPersonTypePerCountry(CountryValue,out iRetVal);
            
        }
        public void ClearAllNexusData()
        {
            int iRetVal;
            ComPerson.ClearAllNexusData(out iRetVal);
        }
        /// <summary>
        /// ClearAllData leaves Code and m_VatNumbers unchanged, so GetVATNumbers() can still list
        /// numbers after the wrapped data is cleared.
        /// </summary>
        public void ClearAllData()
        {
            int iRetVal;
            ComPerson.ClearAllData(out iRetVal);
        }

        /// <summary>
        /// The integer is passed through unchanged, and Assign copies it as it is.
        /// </summary>
        public int CallbackLanguage
        {
            get
            {
                int CallbackLanguageValue;
                int iRetVal;
                ComPerson.GetCallbackLanguage(out CallbackLanguageValue, out iRetVal);
                return CallbackLanguageValue;
            }
            set
            {
                int iRetVal;
                ComPerson.SetCallbackLanguage(value, out iRetVal);
            }
        }
        /// <summary>
        /// The stored integer is cast to VATReturnFrequencyValue with no range check. EqualObjects
        /// compares the results with Equals, and Assign copies them.
        /// </summary>
        public VATReturnFrequency GetVATReportFrequency(Country aCountry)
        {
            VATReturnFrequency aVATReturnFrequency;
            int value;
            int iRetVal;
            ComPerson.GetVATReportFrequency((int)aCountry.Value,out value,out iRetVal);
            aVATReturnFrequency = new VATReturnFrequency((VATReturnFrequencyValue)value);
            return aVATReturnFrequency;
        }

        public void SetVATReportFrequency(Country aCountry,VATReturnFrequency aVATReturnFrequency)
        {
            int iRetVal;
            ComPerson.SetVATReportFrequency((int)aCountry.Value, (int)aVATReturnFrequency.Value, out iRetVal);
        }
        /// <summary>
        /// RootTag is handed to the wrapped object, which produces the whole XML string. The status
        /// is discarded, so XMLString holds whatever the call wrote.
        /// </summary>
        public void GetXML(out string XMLString, string RootTag)
        {
            int iRetVal;
            ComPerson.GetXML(out XMLString, RootTag, out iRetVal);
        }
        /// <summary>
        /// The URL is built entirely by the wrapped object from the data it holds.
        /// </summary>
        public void GetGoogleMapsURL(out string URL)
        {
            ComPerson.BuildGoogleMapsURL(out URL);
        }
        /// <summary>
        /// Loads the given XML first, so malformed input throws XmlException from LoadXml before
        /// Code or the wrapped object change. Code is taken from the raw document. Only afterwards
        /// is the string passed through ConvertEx.DecodeXMLData and handed to the wrapped object.
        /// </summary>
        public void SetXML(string xmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);
            XmlNode nod = xmlDoc.SelectSingleNode("/Person/PersonalInfo/Code");
            // Without that node, Code keeps its previous value rather than being cleared.
            if (nod!=null)
            {
                this.Code = nod.InnerText;
            }
        
            // Decoding happens after the Code lookup. Code therefore comes from the text as
            // received, while the wrapped object gets the decoded text.
            xmlString=  ConvertEx.DecodeXMLData(xmlString);
             
            int iRetVal;
            ComPerson.SetXML(xmlString, out iRetVal);
        }
        /// <summary>
        /// The state is stored as a string and wrapped in a new USState on each read.
        /// </summary>
        public USState US_State
        {
            get
            {
                string USState;
                int iRetVal;
                ComPerson.GetUSState(out USState, out iRetVal);
                return new USState(USState);
            }
            set
            {
                int iRetVal;
                string USState = value.GetAbbrev();
                // A state whose abbreviation is null or empty is not written, and the stored state
                // stays as it was. In Assign, a source with no abbreviation therefore leaves the
                // target's state unchanged.
                if (!String.IsNullOrEmpty(USState))
                {
                    ComPerson.SetUSState(USState, out iRetVal);
                }
            }
        }
        /// <summary>
        /// Looks up nexus data for one state abbreviation. Only a status of 0 produces an
        /// InfoNexus; any other status returns null, which EqualObjects treats as absent and
        /// SetNexus ignores.
        /// </summary>
        public InfoNexus GetNexus(string USState)
        {
            int iRetVal;
            int NexusTypeValue;
            ComPerson.GetNexus(USState, out NexusTypeValue, out iRetVal);
            if (iRetVal==0)
            {
                USState _US_State = new USState(USState);
                InfoNexus _InfoNexus = new InfoNexus(_US_State, (NexusTypeValue)NexusTypeValue);
                return _InfoNexus;
            }
            return null;

        }

        /// <summary>
        /// A null argument does nothing. In Assign, a state for which the source's GetNexus
        /// returned null therefore leaves the target's entry for that state untouched.
        /// </summary>
        public void SetNexus(InfoNexus aInfoNexus)
        {
            if (aInfoNexus!=null)
            {
                int iRetVal;
                ComPerson.SetNexus(aInfoNexus.USState.GetAbbrev(), (int)aInfoNexus.NexusTypeValue, out iRetVal);  
            }

        }
        public string LocationID
        {
            get
            {
                string _LocationID;
                int iRetVal;
                ComPerson.GetLocationID(out _LocationID, out iRetVal);
                return _LocationID;
            }
            set
            {
                int iRetVal;
                ComPerson.SetLocationID(value, out iRetVal);
            }
        }
        /// <summary>
        /// Extended read that also returns fiscal unity as a raw integer. Unlike GetVATNumberInfo,
        /// the final out value goes to iRetVal and is dropped, so callers get no used-country flag
        /// from this method.
        /// </summary>
        public void GetVATNumberEx(Country Country,out int VATNumberType, out string VATNumber,
            out string ReferenceName1, out string ReferenceAddressItem1, out string ReferenceAddressItem2,
            out string ReferenceAddressItem3, out string TaxNumber, out int FiscalUnity)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.GetVATNumberEx(CountryValue, out VATNumberType, out VATNumber,
                                    out ReferenceName1, out ReferenceAddressItem1, out ReferenceAddressItem2,
                                    out ReferenceAddressItem3, out TaxNumber, out FiscalUnity,out iRetVal);
        }
        /// <summary>
        /// Extended write that includes fiscal unity. It is followed by the same internal-list
        /// update as SetVATNumber, and the wrapped write again happens first.
        /// </summary>
        public void SetVATNumberEx(Country Country, int VATNumberType, string VATNumber, string ReferenceName,
            string ReferenceAddressItem1, string ReferenceAddressItem2, string ReferenceAddressItem3, string TaxNumber, int FiscalUnity)
        {
            int iRetVal;
            int CountryValue = (int)Country.Value;
            ComPerson.SetVATNumberEx(CountryValue, VATNumberType, VATNumber,
                                    ReferenceName, ReferenceAddressItem1, ReferenceAddressItem2,
                                    ReferenceAddressItem3, TaxNumber, FiscalUnity,out iRetVal);
            SetVATNumberToInternalList(Country, VATNumber); 
        }
        /// <summary>
        /// Collects, in enum order, the VATNumberInfo of every country that GetVATNumberInfo marks
        /// as used.
        /// </summary>
        public void GetVATNumbers(out ArrayList VATNumbers)
        {
            VATNumbers = new ArrayList();
            
            // This loop does not skip laNoCountry, so that value is queried like any other.
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof(CountryValue)))
            {
                VATNumberInfo aVATNumberInfo = new VATNumberInfo();
                aVATNumberInfo = GetVATNumberInfo((int)aCountryValue);
                if (aVATNumberInfo.CountryUsed)
                {
                    VATNumbers.Add(aVATNumberInfo);
                }
            }
        }
        /// <summary>
        /// Writes a VATNumberInfo back through SetVATNumberEx, turning FiscalUnity true into 1 and
        /// false into 0, and then updates m_VatNumbers with the same number string. The info's own
        /// Country and CountryUsed fields are not written; the country comes from aCountry.
        /// </summary>
        public void SetVATNumberInfo(Country aCountry, VATNumberInfo aVATNumberInfo)
        {
            int iRetVal;
            int CountryValue = (int)aCountry.Value;
            // Value() is converted with Convert.ToInt32, so the type reaches the wrapped object in
            // integer form.
            int VATNumberType = (int)System.Convert.ToInt32(aVATNumberInfo.VATNumberType.Value());
            int FiscalUnity=0;
            if (aVATNumberInfo.FiscalUnity)
               FiscalUnity=1;
            ComPerson.SetVATNumberEx(CountryValue, VATNumberType, 
                aVATNumberInfo.VATRegistrationNumber.VATNrValue ,aVATNumberInfo.Name, 
                aVATNumberInfo.Address1, aVATNumberInfo.Address2, aVATNumberInfo.Address3, 
                aVATNumberInfo.TaxNumber, FiscalUnity,out iRetVal);
            SetVATNumberToInternalList(aCountry, aVATNumberInfo.VATRegistrationNumber.VATNrValue); 
        }
        /// <summary>
        /// Maps an integer country value to a VATNumber, kept in ascending key order by SortedList.
        /// It changes only through SetVATNumberToInternalList. It therefore reflects numbers set on
        /// this instance, not numbers loaded by SetXML or held by an object passed to SetComPerson.
        /// </summary>
        private SortedList m_VatNumbers = new SortedList();

        /// <summary>
        /// Keeps m_VatNumbers in step with the VAT setters. It inserts when the country has no
        /// entry and the number is non-empty, replaces when it has one, and removes when the new
        /// number is null or empty. Example for a country with key k: "A" inserts k, then "B"
        /// replaces it, then "" removes it. An empty number for a k with no entry changes nothing.
        /// </summary>
        private void SetVATNumberToInternalList(Country aCountry, string number)
        {
            // laNoCountry is never stored, whatever number is passed.
            if (aCountry.Value == Galmelia.Core.Enums.CountryValue.laNoCountry)
                return;
            
            int i = (int)aCountry.Value;

            // IndexOfKey returns a negative value when the key is absent, which selects the insert
            // branch.
            int index = m_VatNumbers.IndexOfKey(i);
            //If doesn't exist
            if (index < 0)
            {
                // The VATNumber constructor is not wrapped in try here as it is in
                // GetVATNumberInfo. A number it rejects therefore raises an exception to the
                // setter's caller.
                if (!string.IsNullOrEmpty(number))
                {
                    //Insert new item
                    m_VatNumbers.Add(i, new VATNumber(number));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(number))
                {
                    //Update existing item
                    m_VatNumbers.SetByIndex(index, new VATNumber(number));
                }
                else
                {
                    //Delete 
                    m_VatNumbers.RemoveAt(index);
                }
 
            }
        }
        /// <summary>
        /// Returns SortedList.Values, a live read-only view ordered by country key. Later VAT
        /// setter calls show up in a collection that was already handed out.
        /// </summary>
        public ICollection GetVATNumbers()
        {
            ICollection collVATNr = m_VatNumbers.Values;
            return collVATNr;
        }

        /// <summary>
        /// Compares two persons field by field through their wrappers and returns false at the
        /// first difference. Scalar fields come first, then the per-country settings for every
        /// country except laNoCountry, then each country's VAT info and report frequency, and
        /// finally the nexus type for every US state. Code, EnginePerson, MOSSCountry,
        /// CountryUsedFixedEstablishment, ChosenVATNumberForTriangulation, CallbackLanguage,
        /// LocationID and AllVATInfoAvailable are not compared.
        /// </summary>
        private bool EqualObjects(Person p1,Person p2)
        {
            Country Country1 = new Country(CountryValue.laNoCountry);
            Country Country2 = new Country(CountryValue.laNoCountry);
            if (p1.PersonID!=p2.PersonID)
                return false;
            if (p1.PersonName !=p2.PersonName)
                return false;
            if (p1.StreetAndNumber!=p2.StreetAndNumber)
                return false;
            if (p1.ZIP!=p2.ZIP)
                return false;
            if (p1.City != p2.City)
                return false;
            Country1 = p1.Country;
            Country2 = p2.Country;
            if (Country1.Value!=Country2.Value)
                return false;
            // States are compared by abbreviation string, so two USState instances with the same
            // abbreviation count as equal.
            if (p1.US_State.GetAbbrev() != p2.US_State.GetAbbrev())
                return false;
            if (p1.FaxNumber != p2.FaxNumber)
                return false;
            if (p1.TelephoneNumber != p2.TelephoneNumber)
                return false;
            if (p1.Email != p2.Email)
                return false;
            if (p1.IBAN != p2.IBAN)
                return false;
            if (p1.BIC != p2.BIC)
                return false;
            if (p1.ContactPerson != p2.ContactPerson)
                return false;
            if (p1.RegisterOfCommerce != p2.RegisterOfCommerce)
                return false;
            if (p1.BancAccountNumber != p2.BancAccountNumber)
                return false;
            // GetStartDate throws for a stored date that is not valid. An invalid start date on
            // either person therefore makes this method throw instead of returning a result.
            if (p1.GetStartDate() != p2.GetStartDate())
                return false;
            Country1 = p1.ChosenVATNumber;
            Country2 = p2.ChosenVATNumber;
            if (Country1.Value != Country2.Value)
                return false;
            if (!p1.PersonType.Equals(p2.PersonType))
                return false;
            
            //Daarna alles doen in tabellen
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof(CountryValue)))
            {
                Country aCountry = new Country(aCountryValue);
                if (aCountryValue!=CountryValue.laNoCountry)
                {
                    if (p1.GetNumberPersonTypePerCountry(aCountry)!=p2.GetNumberPersonTypePerCountry(aCountry))
                        return false;
                    if (!p1.GetDeductionType(aCountry).Equals(p2.GetDeductionType(aCountry)))
                        return false;
                    if (!p1.GetMixedDeductionType(aCountry).Equals(p2.GetMixedDeductionType(aCountry)))
                        return false;
                    double FixedDeductionRate1 = p1.GetFixedDeductionRate(aCountry);
                    double FixedDeductionRate2 = p2.GetFixedDeductionRate(aCountry);
                    // Rates are compared with exact double equality, so two rates that differ only
                    // in their last bit count as different.
                    if (FixedDeductionRate1!=FixedDeductionRate2)
                        return false;
                    if (p1.GetTreshold(aCountry)!=p2.GetTreshold(aCountry))
                        return false;
                    if (p1.GetOption(aCountry) != p2.GetOption(aCountry))
                        return false;
                }
            }
            //Check the VATNUMBERS. 
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof(CountryValue)))
            {
                Country aCountry = new Country(aCountryValue);
                if (aCountryValue!=CountryValue.laNoCountry)
                {
                    VATNumberInfo aVATNumberInfo1 = new VATNumberInfo();
                    VATNumberInfo aVATNumberInfo2 = new VATNumberInfo();
			
                    // GetVATNumberInfo never returns null, so IsEqual is always called on an
                    // object.
                    aVATNumberInfo1 = p1.GetVATNumberInfo((int)(aCountry.Value));
                    aVATNumberInfo2 = p2.GetVATNumberInfo((int)(aCountry.Value));
                    if (!aVATNumberInfo1.IsEqual(aVATNumberInfo2))
                    {
			   	        return false;
			        }
                    //Check het VATReportFrequency. 
                    if (!p1.GetVATReportFrequency(aCountry).Equals(p2.GetVATReportFrequency(aCountry)))
                        return false;
                }
            }
            // Nexus is checked for every USStateValue except usNoUSState, using each state's
            // abbreviation as the lookup key.
            foreach (USStateValue aUSStateValue in Enum.GetValues(typeof(USStateValue)))
            {
                
                if (aUSStateValue!=USStateValue.usNoUSState)
                {
                    USState aUSState = new USState(aUSStateValue);
                    InfoNexus aInfoNexus1 = p1.GetNexus(aUSState.GetAbbrev());
                    InfoNexus aInfoNexus2 = p2.GetNexus(aUSState.GetAbbrev());
                    // Worked cases: both null counts as a match and moves on to the next state.
                    // Exactly one null means GetNexus succeeded for only one person, so the
                    // persons differ. Both present falls through to the NexusTypeValue comparison.
                    if ((aInfoNexus1==null)||(aInfoNexus2==null))
                    {
                        if ((aInfoNexus1==null)&&(aInfoNexus2==null))
                            continue;//no need to go further
                        else return false;
				    }
                    if (aInfoNexus1.NexusTypeValue!=aInfoNexus2.NexusTypeValue)
                        return false;
                }
               
            }
            //We kunnen niet alles vergelijken. Er zijn enkele data in XML 
            //die niet in de personengg zitten, omdat bepaalde data 
            //structuren hier nogal incompleet zijn overgenomen
            return true;
        }
        /// <summary>
        /// Equality as defined by EqualObjects, with this instance as the first side.
        /// </summary>
        public bool IsEqual(Person aPerson)
        {
            return EqualObjects(this, aPerson);
        }

        /// <summary>
        /// Copies another person's data into this one through the setters, so every value goes into
        /// this instance's wrapped object and m_VatNumbers. VAT data is written several times per
        /// country: first from GetVATNumberInfo via SetVATNumberInfo, then via SetVATNumber, and
        /// finally via SetVATNumberEx, whose fields, including fiscal unity, land last. Code,
        /// EnginePerson and MOSSCountry are not copied.
        /// </summary>
        public void Assign(Person aPerson)
        {
            
            // This first pass skips laNoCountry and writes every other country's VATNumberInfo,
            // including countries the source reports as unused, so whatever the source holds for
            // those countries is written too.
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof(CountryValue)))
            {
                Country aCountry = new Country(aCountryValue);
                if (aCountryValue != CountryValue.laNoCountry)
                {
                    VATNumberInfo aVATNumberInfo1 = new VATNumberInfo();
                    VATNumberInfo aVATNumberInfo2 = new VATNumberInfo();

                    aVATNumberInfo1 = aPerson.GetVATNumberInfo((int)(aCountry.Value));
                    aVATNumberInfo2 = new VATNumberInfo();
                    aVATNumberInfo2.Assign(aVATNumberInfo1);
                    SetVATNumberInfo(aCountry, aVATNumberInfo2);
                }
            }

            City = aPerson.City;
            PersonName = aPerson.PersonName;
            StreetAndNumber = aPerson.StreetAndNumber;
            ZIP = aPerson.ZIP;
            BancAccountNumber = aPerson.BancAccountNumber;
            ContactPerson = aPerson.ContactPerson;
            
           
            // Each Country read from the source is passed through Assign into a fresh Country
            // before reaching the setter, which reads only its Value.
            Country aTmpCountry = aPerson.ChosenVATNumber;
            Country aCountry1 = new Country(CountryValue.laNoCountry);
            aCountry1.Assign(aTmpCountry);
            ChosenVATNumber = aCountry1;

            aTmpCountry = aPerson.Country;
            aCountry1 = new Country(CountryValue.laNoCountry);
            aCountry1.Assign(aTmpCountry);
            Country = aCountry1;




            

            //Daarna alles doen in tabellen
            foreach (CountryValue aCountryValue in Enum.GetValues(typeof(CountryValue)))
            {
                // Second pass over the per-country tables, again skipping laNoCountry.
                Country aCountry = new Country(aCountryValue);
                if (aCountryValue != CountryValue.laNoCountry)
                {
                    SetDeductionType(aCountry, aPerson.GetDeductionType(aCountry));
                    SetMixedDeductionType(aCountry, aPerson.GetMixedDeductionType(aCountry));
                    double FixedDeductionRate1 = aPerson.GetFixedDeductionRate(aCountry);
                    SetFixedDeductionRate(aCountry, FixedDeductionRate1);
                   
                    //Deze roept Internally SetVATNumberToInternalList aan. 
                    int VATNumberType;
                    string VATNumber;
                    string ReferenceName1;
                    string ReferenceAddressItem1;
                    string ReferenceAddressItem2;
                    string ReferenceAddressItem3;
                    string TaxNumber;
                    aPerson.GetVATNumber(aCountry, out VATNumberType, out VATNumber,
                                    out ReferenceName1, out ReferenceAddressItem1, out ReferenceAddressItem2,
                                    out ReferenceAddressItem3, out TaxNumber);
                    // This call also updates m_VatNumbers through SetVATNumber, so an empty number
                    // on the source removes this country's entry.
                    SetVATNumber(aCountry, VATNumberType, VATNumber,
                                    ReferenceName1, ReferenceAddressItem1, ReferenceAddressItem2,
                                    ReferenceAddressItem3, TaxNumber);
                    int FiscalUnity;
                    aPerson.GetVATNumberEx(aCountry,out VATNumberType, out VATNumber,
                                    out ReferenceName1, out ReferenceAddressItem1, out ReferenceAddressItem2,
                                    out ReferenceAddressItem3, out TaxNumber, out FiscalUnity);
                    
                    // Written after SetVATNumber, so the extended fields, including fiscal unity,
                    // end up as the final values for this country.
                    SetVATNumberEx(aCountry, VATNumberType, VATNumber, ReferenceName1, ReferenceAddressItem1,
                        ReferenceAddressItem2,
                        ReferenceAddressItem3, TaxNumber, FiscalUnity);
                    
                    SetOption(aCountry, aPerson.GetOption(aCountry));
                    SetTreshold(aCountry, aPerson.GetTreshold(aCountry));
                    int NumberPersonTypePerCountry;
                    NumberPersonTypePerCountry = aPerson.GetNumberPersonTypePerCountry(aCountry);
                    // The per-country special-info count is copied as the raw integer that
                    // GetNumberPersonTypePerCountry returns.
                    SetNumberPersonTypePerCountry(aCountry, NumberPersonTypePerCountry);
                    VATReturnFrequency aVATReturnFrequency = aPerson.GetVATReportFrequency(aCountry);
                    // bfMonthly is only a starting value; Assign replaces it with the source's
                    // frequency before it is stored.
                    VATReturnFrequency aVATReturnFrequency1 = new VATReturnFrequency(VATReturnFrequencyValue.bfMonthly);
                    aVATReturnFrequency1.Assign(aVATReturnFrequency);
                    SetVATReportFrequency(aCountry, aVATReturnFrequency1);
                    
                }
            }
            Email = aPerson.Email;
            IBAN = aPerson.IBAN;
            BIC = aPerson.BIC;
            ContactPerson = aPerson.ContactPerson;
            FaxNumber = aPerson.FaxNumber;
            
            RegisterOfCommerce = aPerson.RegisterOfCommerce;
            TelephoneNumber = aPerson.TelephoneNumber;
            PersonType = aPerson.PersonType;
            PersonID = aPerson.PersonID;
            //StartTime
            DateTime startDate = aPerson.GetStartDate();
            // GetStartDate throws for an invalid stored date, which stops the copy partway. Every
            // field assigned above stays changed.
            SetStartDate(startDate);
            
            aTmpCountry = aPerson.CountryUsedFixedEstablishment;
            aCountry1 = new Country(CountryValue.laNoCountry);
            aCountry1.Assign(aTmpCountry);
            CountryUsedFixedEstablishment = aCountry1;

            // Copied as the raw integer, so values other than 0 and 1 keep their exact form.
            AllVATInfoAvailable = aPerson.AllVATInfoAvailable;
            
            aTmpCountry = aPerson.ChosenVATNumberForTriangulation;
            aCountry1 = new Country(CountryValue.laNoCountry);
            aCountry1.Assign(aTmpCountry);
            ChosenVATNumberForTriangulation = aCountry1;

            CallbackLanguage = aPerson.CallbackLanguage;
            // The setter skips the write when the source's abbreviation is null or empty, leaving
            // this person's state unchanged.
            US_State = aPerson.US_State;
            // For each state, a null from the source's GetNexus makes SetNexus do nothing. Nexus
            // entries this person already has for such states are kept rather than cleared.
            foreach (USStateValue aUSStateValue in Enum.GetValues(typeof(USStateValue)))
            {
                if (aUSStateValue != USStateValue.usNoUSState)
                {
                    USState aUSState = new USState(aUSStateValue);
                    InfoNexus aInfoNexus = aPerson.GetNexus(aUSState.GetAbbrev());
                    SetNexus(aInfoNexus);
                }

            }
            // LocationID is copied last. EqualObjects does not compare it, so a difference here
            // does not show up in IsEqual.
            LocationID = aPerson.LocationID;
        }
    }
}
