/*
 * Wraps one VATNumberTypeValue and gives a Dutch label for it, or a translated label. Translation
 * looks up the Dutch label as the key in a TranslationFile, so the Dutch texts here must match the
 * keys in that file.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Galmelia.Core;
using Galmelia.Core.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Core
{
    /// <summary>
    /// VATNumberType
    /// </summary>
    public class VATNumberType
    {

        private VATNumberTypeValue FVATNumberTypeValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public VATNumberType(VATNumberTypeValue ActualVATNumberTypeValue)
        {
            FVATNumberTypeValue = ActualVATNumberTypeValue;
        }

        /// <summary>
        /// Return the value of the VAT number type.
        /// </summary>
        public VATNumberTypeValue Value()
        {
            return FVATNumberTypeValue;
        }

        public String VATNumberTypeToText()
        {
            // Any value not listed here gives "---".
            switch (FVATNumberTypeValue)
            {
                case VATNumberTypeValue.btNone:
                    return "Geen registratie";
                case VATNumberTypeValue.btFixedEstablishment:
                    return "Vaste inrichting";
                case VATNumberTypeValue.btFiscalRepresentative:
                    return "Fisc. vertegenwoordiger";
                case VATNumberTypeValue.btDirectRegistration:
                    return "Directe registratie";
                case VATNumberTypeValue.btGlobalNumber:
                    return "Globaal nummer";
                case VATNumberTypeValue.btECommerceNumber:
                    return "E-commerce nummer";
            }
            return "---";
        }

        public String VATNumberTypeToText(LanguageValue Language, TranslationFile File)
        {
            String sOrigValue = VATNumberTypeToText();
            // isoXX returns the Dutch label untouched and does not read File, so File may be null
            // in that case.
            if ((Language == LanguageValue.isoXX))
            {
                return sOrigValue;
            }
            else
            {
                // The Dutch label is the lookup key. Changing a label in the switch above breaks
                // its translation unless the file is changed as well.
                return File.GetStringFromDutchKeyText(sOrigValue, Language);
            }
        }

        public void Assign(VATNumberType aVATNumberType)
        {
            // A null argument leaves the current value unchanged. Otherwise only the enum value is
            // copied, so the two instances stay independent.
            if ((aVATNumberType != null))
            {
                FVATNumberTypeValue = aVATNumberType.FVATNumberTypeValue;
            }
        }

    }
}
