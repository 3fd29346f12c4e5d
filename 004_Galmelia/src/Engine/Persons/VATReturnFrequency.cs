using System;
using Galmelia.Engine.Persons.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Wraps a VATReturnFrequencyValue for display, copying and comparison by value.
	/// </summary>
	public class VATReturnFrequency
	{
		private VATReturnFrequencyValue FVATReturnFrequencyValue;
		
		public VATReturnFrequency(VATReturnFrequencyValue ActualVATReturnFrequencyValue)
		{
			this.FVATReturnFrequencyValue = ActualVATReturnFrequencyValue;
		}		
		
		//Convert the enumerable to a readable string
		public string FrequencyToText()
		{
			// The Dutch texts are the keys used to find translations.
			switch (this.FVATReturnFrequencyValue)
			{
				case VATReturnFrequencyValue.bfMonthly:
					return "Maandelijks";
					
				case VATReturnFrequencyValue.bfQuarterly:
					return "Per kwartaal";
					
				case VATReturnFrequencyValue.bfOther:
					return "Andere";
					
				case VATReturnFrequencyValue.bfSpecial:
					return "Bijzondere";
				
				default:
					return "---";
			}
		}

        //Convert the enumerable to a readable string in the selected language
        public string FrequencyToText(LanguageValue Language, TranslationFile File)
        {
            string TempString = this.FrequencyToText();
            // Unlike SpecialInfoPerCountry, an empty translation is returned as is, with no
            // fallback to the key.
            if (Language != LanguageValue.taDutch)
                return File.GetStringFromDutchKeyText(TempString, Language);
            else
                return TempString;
        }

		/// <summary>
		/// Assigns itself the value of VATReturnFrequency
		/// </summary>
		/// <param name="aVATReturnFrequency">The VATReturnFrequency class to assign itself from</param>
		public void Assign(VATReturnFrequency aVATReturnFrequency)
		{
			// A null source leaves the current value unchanged.
			if(aVATReturnFrequency != null)
				this.Value = aVATReturnFrequency.Value;
		}
		
        #region Properties
		
		/// <summary>
		/// return the value of the type
		/// </summary>
		public VATReturnFrequencyValue Value
		{
			get{return FVATReturnFrequencyValue;}
			set{FVATReturnFrequencyValue = value;}
		}
        
        #endregion
		
		/// <summary>
		/// Null or an object of another type is not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			VATReturnFrequency Other = obj as VATReturnFrequency;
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
