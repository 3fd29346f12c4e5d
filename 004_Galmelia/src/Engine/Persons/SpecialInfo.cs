using System;
using Galmelia.Engine.Persons.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Wraps a SpecialInfoValue so it can be shown as text and compared by value.
	/// </summary>
	public class SpecialInfo
	{
		private SpecialInfoValue FSpecialInfoValue;

		public SpecialInfo(SpecialInfoValue ActualSpecialInfo)
		{
			this.FSpecialInfoValue = ActualSpecialInfo;
		}
		
		//Convert the enumerable to a readable string
		public string GetSpecialInfoAsText()
		{
			// The Dutch texts double as lookup keys in the translation file, so changing one
			// breaks its translation.
			switch (this.FSpecialInfoValue)
			{
				case SpecialInfoValue.siNone:
					return "Geen";

				case SpecialInfoValue.siAM:
                    return "Ambassade";
					
				case SpecialInfoValue.siEU:
					return "Europese Commissie";

				case SpecialInfoValue.siEO:
					return "Erkende organisatie";

				case SpecialInfoValue.siIO:
					return "Internationale organisatie";
				
				case SpecialInfoValue.siPA:
					return "Particulier";

				case SpecialInfoValue.siNB:
					return "Niet-belastingsplichtige rechtspersoon";

				case SpecialInfoValue.siAG:
					return "Globaal nummer";
				
				case SpecialInfoValue.siTaxableDealer:
					return "Belastingsplichtige wederverkoper";
				
				case SpecialInfoValue.siHospital:
					return "Hospital";
				
				case SpecialInfoValue.siDentalTechnicians:
					return "Tandtechnici";

				// Values without a case, including any added to the enum later, show as "---".
				default:
					return "---";
			}
		}
		
        /// <summary>
        /// Dutch returns the Dutch key text unchanged; other languages are looked up by that
        /// Dutch text.
        /// </summary>
        public string GetSpecialInfoAsText(LanguageValue Language, TranslationFile File)
        {
            string TempString = this.GetSpecialInfoAsText();
            if (Language != LanguageValue.taDutch)
                return File.GetStringFromDutchKeyText(TempString, Language);
            else
                return TempString;
        }

		#region Properties
		
		/// <summary>
		/// return the value of the type
		/// </summary>
		public SpecialInfoValue Value
		{
			get{return FSpecialInfoValue;}
			set{FSpecialInfoValue = value;}
		}

		#endregion
		
		/// <summary>
		/// Equal when the wrapped values match; null or an object of another type is not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			SpecialInfo Other = obj as SpecialInfo;
			if (Other != null && this.Value == Other.Value) return true;
			else
				return false;
		}
		
		public override int GetHashCode()
		{			
			// Hashes the same Value that Equals compares.
			return this.Value.GetHashCode();
		}
		
	}	
}
