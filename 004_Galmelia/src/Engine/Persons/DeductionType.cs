/*
 * Wraps a DeductionTypeValue and renders it as fixed Dutch text. That text doubles as the lookup
 * key when a TranslationFile supplies another language. Equality and hashing both use only the
 * wrapped value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Galmelia.Engine.Persons.Enums;

namespace Galmelia.Engine.Persons
{
    /// <summary>
    /// Is een klasse die het recht op aftrek van een persoon voorstelt
    /// </summary>
    public class DeductionType
    {
        #region Private

        private Enums.DeductionTypeValue FDeductionTypeValue;

        #endregion

        #region Constructors

        public DeductionType(DeductionTypeValue ActualDeductionType) 
		{
            FDeductionTypeValue = ActualDeductionType;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any value other than the three handled members yields '---', and that is then also the
        /// key looked up for other languages.
        /// </summary>
        public string GetDeductionTypeAsText()
        {
            switch (FDeductionTypeValue)
            {
                case Enums.DeductionTypeValue.saFull:
                    return "Volledig recht op aftrek";
                case Enums.DeductionTypeValue.saNone:
                    return "Zonder recht op aftrek";
                case Enums.DeductionTypeValue.saMixed:
                    return "Gemengde belastingsplichtige";
                default:
                    return "---";
            }
        }

        /// <summary>
        /// Dutch returns the text directly without touching File. Any other language looks up the
        /// Dutch text; for example, saFull with English looks up 'Volledig recht op aftrek'.
        /// </summary>
        public string GetDeductionTypeAsText(LanguageValue Language, TranslationFile File)
        {
            string InDutch = GetDeductionTypeAsText();
            if (Language == LanguageValue.taDutch)
                return InDutch;
            else
                return File.GetStringFromDutchKeyText(InDutch, Language);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The value is settable and the hash code follows it, so changing Value on an instance
        /// held as a dictionary key or in a hash set makes it unfindable there.
        /// </summary>
        public Enums.DeductionTypeValue Value
        {
            get {return FDeductionTypeValue;}
            set {FDeductionTypeValue = value;}
        }

        #endregion

        #region Vergelijken

        public override bool Equals(Object obj)
        {
            // Null or an object that is not a DeductionType is not equal.
            DeductionType Other = obj as DeductionType;
            if (Other != null && this.Value == Other.Value) return true;
            else return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same Value that Equals compares.
            return this.Value.GetHashCode();
        }

        #endregion


    }
}
