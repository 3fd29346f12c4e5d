/*
 * Wraps a CurrencyValue and converts it to and from the short code text formed by dropping the
 * enum name's two-letter prefix. Text parsing accepts two special spellings. Otherwise it matches
 * the enum name case-insensitively and falls back to cuEUR. A static table maps countries to their
 * currency. Equality and hashing both use only the wrapped value, so two instances with the same
 * value behave as the same key.
 */
using System;
using Galmelia.Core.Enums;

namespace Galmelia.Core {
	public class Currency {
		#region Fields
		private CurrencyValue m_Value;
		#endregion

		#region Properties
		public CurrencyValue Value {
			get { return m_Value; }
		}
		#endregion

		#region Constructors
		public Currency(CurrencyValue ActualCurrency) {
			m_Value = ActualCurrency;
		}
		public Currency(string CurrencyText) {
			SetCurrencyText(CurrencyText);
		}
		/// <summary>
		/// Leaves m_Value at the enum's zero value.
		/// </summary>
		public Currency() {
		}
		#endregion

		#region Instance Methods
		/// <summary>
		/// These two texts are mapped explicitly before the generic name lookup runs.
		/// </summary>
		private void SetCurrencyText(string CurrencyText) {
			if (String.Compare(CurrencyText, "US15", StringComparison.OrdinalIgnoreCase) == 0) {
				m_Value = CurrencyValue.cuUSD;
				return;
			}
			if (String.Compare(CurrencyText, "PLZ", StringComparison.OrdinalIgnoreCase) == 0) {
				m_Value = CurrencyValue.cuPLN;
				return;
			}
			// Prefixes the text and scans every enum name ignoring case: "gbp" becomes "cugbp",
			// which matches cuGBP. Text with no match leaves the cuEUR set just before the loop.
			string s = "cu" + CurrencyText;
			m_Value = CurrencyValue.cuEUR;
			foreach (CurrencyValue cv in System.Enum.GetValues(typeof(CurrencyValue))) {
				if (String.Compare(cv.ToString(), s, true) == 0) {
					m_Value = cv;
					break;
				}
			}
		}
		/// <summary>
		/// Drops the first two characters of the enum name, so cuGBP gives GBP and cuNoCurrency
		/// gives NoCurrency.
		/// </summary>
		public string GetCurrencyText() {
			string s = m_Value.ToString();
			return (s.Substring(2, s.Length - 2));
		}
		public string AsText() {
			return GetCurrencyText();
		}
		#endregion

		#region Static methods region
		/// <summary>
		/// Countries not listed fall to the default and get cuEUR. Only laNoCountry maps to
		/// cuNoCurrency.
		/// </summary>
		public static CurrencyValue CountryToCurrencyValue(CountryValue aCountryValue) {
			switch (aCountryValue) {
				case CountryValue.laBE: return CurrencyValue.cuEUR;
				case CountryValue.laDK: return CurrencyValue.cuDKK;
				case CountryValue.laNL: return CurrencyValue.cuEUR;
				case CountryValue.laFR: return CurrencyValue.cuEUR;
				case CountryValue.laLU: return CurrencyValue.cuEUR;
				case CountryValue.laIT: return CurrencyValue.cuEUR;
				case CountryValue.laIE: return CurrencyValue.cuEUR;
				case CountryValue.laFI: return CurrencyValue.cuEUR;
				case CountryValue.laAT: return CurrencyValue.cuEUR;
				case CountryValue.laSE: return CurrencyValue.cuSEK;
				case CountryValue.laCH: return CurrencyValue.cuCHF;
				case CountryValue.laGB: return CurrencyValue.cuGBP;
				case CountryValue.laUS: return CurrencyValue.cuUSD;
				case CountryValue.laPT: return CurrencyValue.cuEUR;
				case CountryValue.laES: return CurrencyValue.cuEUR;
				case CountryValue.laGR: return CurrencyValue.cuEUR;
				case CountryValue.laDE: return CurrencyValue.cuEUR;
				case CountryValue.laNO: return CurrencyValue.cuNOK;
				case CountryValue.laCZ: return CurrencyValue.cuCZK;
				case CountryValue.laCY: return CurrencyValue.cuCYP;
				case CountryValue.laEE: return CurrencyValue.cuEEK;
				case CountryValue.laHU: return CurrencyValue.cuHUF;
				case CountryValue.laLV: return CurrencyValue.cuLVL;
				case CountryValue.laLT: return CurrencyValue.cuLTL;
				case CountryValue.laMT: return CurrencyValue.cuMTL;
				case CountryValue.laPL: return CurrencyValue.cuPLN;
				case CountryValue.laSI: return CurrencyValue.cuSIT;
				case CountryValue.laNZ: return CurrencyValue.cuNZD;
				case CountryValue.laAU: return CurrencyValue.cuAUD;
				case CountryValue.laCA: return CurrencyValue.cuCAD;
				case CountryValue.laJP: return CurrencyValue.cuJPY;
				case CountryValue.laZA: return CurrencyValue.cuZAR;
				case CountryValue.laSK: return CurrencyValue.cuSKK;
				case CountryValue.laNoCountry: return CurrencyValue.cuNoCurrency;
				default: return CurrencyValue.cuEUR;
			}
		}
		#endregion
		#region Equals & Hashcode methods
		/// <summary>
		/// A null argument leaves the current value unchanged.
		/// </summary>
		public void Assign(Currency aCurrency) {
			if (aCurrency != null) {
				this.m_Value = aCurrency.Value;
			}
		}
		/// <summary>
		/// Any non-Currency object, or null, compares unequal.
		/// </summary>
		public override bool Equals(object obj) {
			Currency other = obj as Currency;
			if (other != null && this.Value == other.Value) {
				return true;
			}
			else {
				return false;
			}
		}
		/// <summary>
		/// Hashes the same field that Equals compares, so equal instances always produce equal hash
		/// codes.
		/// </summary>
		public override int GetHashCode() {
			return m_Value.GetHashCode();
		}
		#endregion
	}
}
