using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Galmelia.Engine.Persons.Enums;

namespace Galmelia.Engine.Persons
{
	/// <summary>
	/// Zeer apart want DeductionType is ook al reeds aanwezig
	/// </summary>
	public class MixedDeductionType
	{
		private Galmelia.Engine.Persons.Enums.MixedDeductionTypeValue FMixedDeductionTypeValue;
		
		public MixedDeductionType(Galmelia.Engine.Persons.Enums.MixedDeductionTypeValue ActualMixedDeductionType)
		{
			this.FMixedDeductionTypeValue = ActualMixedDeductionType;
		}
	

//-------------------------------------------------------------------------------
		public string GetMixedDeductionTypeAsText()
//-------------------------------------------------------------------------------
		{

			switch (FMixedDeductionTypeValue)
			{
				case MixedDeductionTypeValue.sgEffectiveUse:
					return "Werkelijk gebruik";
					
				case MixedDeductionTypeValue.sgFixedPercentage:
					return "Vast percentage";
					
				default:
					break;
			}
			// Reached for every value other than the two handled cases.
			return "---";
		}

		//-------------------------------------------------------------------------------
		public string GetMixedDeductionTypeAsText( LanguageValue Language, TranslationFile File)
		//-------------------------------------------------------------------------------
		{
			// Dutch text is the base and the lookup key for every other language.
			string OriginalText = this.GetMixedDeductionTypeAsText();

			if (Language == LanguageValue.laDutch)
			{
				return OriginalText;
			}
			else
			{
				// Return the translated string if available
				// The original if there is no translation available
				return File.GetStringFromDutchKeyText( OriginalText, Language); 
			}
		}

//-------------------------------------------------------------------------------
		public Galmelia.Engine.Persons.Enums.MixedDeductionTypeValue Value
		{
			get{return FMixedDeductionTypeValue;}
			set{FMixedDeductionTypeValue = value;}
		}

//-------------------------------------------------------------------------------
		public override bool Equals(object obj)
//-------------------------------------------------------------------------------
		{
			// Check if the value of this object equals the value of the other one
			MixedDeductionType Other = obj as MixedDeductionType;
			if ( Other != null && Value == Other.Value ) 
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Hashes the same Value that Equals compares.
			return Value.GetHashCode();
		}
	}
}
