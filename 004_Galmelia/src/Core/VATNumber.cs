using System;
using System.Text.RegularExpressions;
using Galmelia.Core.Enums;

namespace Galmelia.Core
{
    /// <summary>
    /// VATNumber
    /// </summary>
    public class VATNumber
    {

        /// <summary>
        /// ISO code Country 
        /// </summary>
        public Country VATNrCountry { get; set; }
        /// <summary>
        /// VATNumber (without the ISO code).
        /// </summary>
        public String VATNrNumber { get; set; }
        /// <summary>
        /// VATNumberType.
        /// </summary>
        public VATNumberType VATNrType { get; set; }
        /// <summary>
        /// Name of the representative.
        /// </summary>
        public String VATNrNameRepresentative { get; set; }
        /// <summary>
        /// Address of the representative.
        /// </summary>
        public String VATNrAddressRepresentative { get; set; }
        /// <summary>
        /// Zip of the representative.
        /// </summary>
        public String VATNrZipRepresentative { get; set; }
        /// <summary>
        /// City of the representative.
        /// </summary>
        public String VATNrCityRepresentative { get; set; }

        /// <summary>
        /// ISO code Country + VATNumber.
        /// </summary>
        public String VATNrValue
        {
            get
            {
                // With no country the value is empty, even when a number is set. Otherwise this is
                // the prefix plus the number, e.g. "BE" + "0123456789".
                if (VATNrCountry.Value !=CountryValue.laNoCountry)
                    return VATNrCountry.GetIsoCodeVATNumber() + VATNrNumber;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VATNumber(Country vatNumberCountry, String number)
        {
            VATNrCountry = vatNumberCountry;
            // The number is cleaned, so spaces, dots and dashes are removed before it is stored.
            VATNrNumber = CleanUpVATNumber(number);
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public VATNumber(String vatNumber)
        {
            bool lCountryOK = false;
            // Cleaning runs before the country is split off, e.g. "BE 0123.456.789" becomes
            // "BE0123456789" with "BE" as the prefix.
            vatNumber =  CleanUpVATNumber(vatNumber);
            // Shorter input, including null or empty, gives an exception below.
            if ((vatNumber.Length >= 2))
            {
                // Greek VAT numbers use the "EL" prefix instead of "GR"
                var lIsoCode = vatNumber.Substring(0, 2);
                if (string.Compare(lIsoCode, "EL", StringComparison.OrdinalIgnoreCase) == 0)
                    lIsoCode = "GR";
                // Any two characters are passed to Country. What happens with an unknown prefix
                // depends on that class.
                VATNrCountry = new Country(lIsoCode);
                lCountryOK = true;
                // Exactly two characters input gives an empty number.
                VATNrNumber = vatNumber.Substring(2, (vatNumber.Length - 2));
            }
            if ((!(lCountryOK)))
            {
                throw new Exception("Could not create VATNumber object - could not determine country");
            }
        }

        /// <summary>
        /// Return a cleaned up version of the VAT number
        /// </summary>
		/// <param name="dirtyNumber"></param>
        private string CleanUpVATNumber(string dirtyNumber)
        {
            if (!string.IsNullOrEmpty(dirtyNumber))
            {
                // Removes every character that is not an ASCII letter or digit.
                return  Regex.Replace(dirtyNumber, "[^0-9a-zA-Z]+", string.Empty);
            }
            // Null input is normalised to an empty string, so VATNrNumber is never null when set
            // through the constructors.
            return string.Empty;
        }

        /// <summary>
        /// Indicates if there are any Representative Address fields set for this VAT number.
        /// </summary>
        internal bool HasAddressDetails()
        {
            if (!(string.IsNullOrEmpty(VATNrAddressRepresentative) )
                || !(string.IsNullOrEmpty(VATNrZipRepresentative))
                || !(string.IsNullOrEmpty(VATNrCityRepresentative)))
                return true;
            return false;
        }

        /// <summary>
        /// Indicates if there are any Representative Name fields set for this VAT number.
        /// </summary>
        internal bool HasNameDetails()
        {
            if (!(string.IsNullOrEmpty(VATNrNameRepresentative)))
                return true;
            return false;
        }

        /// <summary>
        /// Copies the fields by reference. VATNrType is not copied. Null input leaves this object
        /// unchanged.
        /// </summary>
        public void Assign(VATNumber aVATNumber)
        {
            if ((aVATNumber != null))
            {
                VATNrCountry = aVATNumber.VATNrCountry;
                VATNrNumber = aVATNumber.VATNrNumber;
                VATNrNameRepresentative = aVATNumber.VATNrNameRepresentative;
                VATNrAddressRepresentative = aVATNumber.VATNrAddressRepresentative;
                VATNrZipRepresentative = aVATNumber.VATNrZipRepresentative;
                VATNrCityRepresentative = aVATNumber.VATNrCityRepresentative;
            }
        }
        /// <summary>
        /// Function that determines if an aVATNumber is equal or not to this VATNumber
        /// We compare the country and the VATNumber number
        /// </summary>
        /// <param name="aVATNumber"></param>
        /// <returns></returns>
        public bool IsEqual(VATNumber aVATNumber)
        {
            // Throws if the argument or either country is null.
            if (this.VATNrCountry.Value != aVATNumber.VATNrCountry.Value)
                return false;
            // Numbers are compared ignoring case, and the representative fields are ignored.
            if (string.Compare(this.VATNrNumber, aVATNumber.VATNrNumber, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            return true;
        }

    }

}
