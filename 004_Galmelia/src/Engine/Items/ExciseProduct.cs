/*
 * Wraps an excise product enum value and gives it a translated display text and value-based
 * equality.
 */
using System.Text;
using Galmelia.Globalization;
using Galmelia.Engine.Items.Enums;

namespace Galmelia.Engine.Items
{
	public class ExciseProduct
	{
		private ExciseProductValue 	FExciseProductValue;
		public ExciseProduct(ExciseProductValue ActualExciseProductValue)
		{
			FExciseProductValue = ActualExciseProductValue;
		}
		/// <summary>
		/// Looks up a fixed string id for each enum member in the given translation file, for the
		/// requested language. Any value not matched by a case leaves the result as an empty
		/// string.
		/// </summary>
		public string GetText(TranslationFile File, Globalization.Enums.LanguageValue Value)
		{
			string Result = "";
			switch(FExciseProductValue)
			{
				case ExciseProductValue.apNone:
				{
					Result = File.GetString(565, Value);
					break;
				}
				case ExciseProductValue.apMineralOils:
				{
					Result = File.GetString(598, Value);
					break;
				}
				case ExciseProductValue.apTobacco:
				{
					Result = File.GetString(599, Value);
					break;
				}
				case ExciseProductValue.apAlcohol:
				{
					Result = File.GetString(600, Value);
					break;
				}
			}
			return Result;
		}

		public ExciseProductValue Value
		{
			get {return FExciseProductValue;}
			set {FExciseProductValue = value;}
		}
		/// <summary>
		/// Two instances are equal when both hold the same enum value; a null or non-ExciseProduct
		/// argument gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			ExciseProduct other = obj as ExciseProduct;
			if (other != null && this.Value == other.Value)
				return true;
			else return false;
		}
		public override int GetHashCode()
		{
			// Hashes the same Value that Equals compares.
			return this.Value.GetHashCode();
		}
	}
}
