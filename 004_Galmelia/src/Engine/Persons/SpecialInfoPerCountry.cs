using System;
using Galmelia.Engine.Persons.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Wraps a SpecialInfoPerCountryValue so it can be shown as text and compared by value.
	/// </summary>
	public class SpecialInfoPerCountry
	{
		private SpecialInfoPerCountryValue FSpecialInfoPerCountryValue;

		public SpecialInfoPerCountry(SpecialInfoPerCountryValue ActualSpecialInfoPerCountry)
		{
			this.FSpecialInfoPerCountryValue = ActualSpecialInfoPerCountry;
		}
		
		//Convert the enumerable to a readable string
		public string GetSpecialInfoPerCountryAsText()
		{
			// These Dutch texts are the keys passed to the translation file; the slAannemer text
			// is already English.
			switch (this.FSpecialInfoPerCountryValue)
			{
				case SpecialInfoPerCountryValue.slVU:
					return "Vergunninghouder uitvoer";

				case SpecialInfoPerCountryValue.slVV:
					return "Vergunninghouder verlegging bij invoer";
				
				case SpecialInfoPerCountryValue.slMR:
					return "Marge-regeling";

				case SpecialInfoPerCountryValue.slKO:
					return "Kleine onderneming";

				case SpecialInfoPerCountryValue.slLM:
					return "Luchtvaartmaatschappij";
				
				case SpecialInfoPerCountryValue.slRE:
					return "Rederij";

				case SpecialInfoPerCountryValue.slFL:
					return "Forfaitaire landbouwer";

				case SpecialInfoPerCountryValue.slRB:
					return "Reisbureau";

				case SpecialInfoPerCountryValue.slAannemer:
					return "Contractor";

				// Values without a case fall back to "---".
				default:
					return "---";
			}
		}

        //Convert the enumerable to a readable string in the selected language
        public string GetSpecialInfoPerCountryAsText(LanguageValue Language, TranslationFile File)
        {
            string TempString = this.GetSpecialInfoPerCountryAsText();
            // Dutch skips the lookup and returns the key text itself.
            if (Language != LanguageValue.taDutch)
            {
                string TranslatedString = File.GetStringFromDutchKeyText(TempString, Language);
                // An empty translation falls back to the untranslated key text rather than showing
                // a blank.
                if (TranslatedString == "")
                    return TempString; //Because of the errors in translator file, a translation is not always possible
                else
                    return TranslatedString;
            }
            else
                return TempString;
        }

		#region Properties
		
		/// <summary>
		/// return the value of the type
		/// </summary>
		public SpecialInfoPerCountryValue Value
		{
			get{return FSpecialInfoPerCountryValue;}
			set{FSpecialInfoPerCountryValue = value;}
		}

		#endregion
		
		/// <summary>
		/// Compares wrapped values only; a null obj or one of another type is not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			SpecialInfoPerCountry Other = obj as SpecialInfoPerCountry;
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
