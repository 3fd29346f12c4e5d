/*
 * Holds the VAT number that subclass checkers work on. It also gives them two shared helpers: a
 * technical check handed to a native library routine, and a parser for a page's view-state value.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

namespace Galmelia.Core.BaseClasses {
	public class VATNumberCheckerBase { // base class for all VATNumber checkers

		[DllImport("VATNumberLibrary.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern
			bool CheckVATNumberTechnically(
				string VATNr
				);

		#region Fields

		protected VATNumber m_checkVATNumber;

		#endregion

		#region Initialization

		public VATNumberCheckerBase(VATNumber checkVATNumber) {
			this.m_checkVATNumber = checkVATNumber;
		}

		#endregion

		#region Supporting Methods

		/// <summary>
		/// Returns the quoted value after the first __VIEWSTATE, URL-encoded. If __VIEWSTATE is
		/// absent, i is -1 and the second IndexOf throws.
		/// </summary>
		protected string ExtractViewState(string s) {
			const string _viewState = "__VIEWSTATE";
			const string _token = "value=\"";

			int i = s.IndexOf(_viewState);
			int j = s.IndexOf(_token, i);
			int k = j + _token.Length;
			int l = s.IndexOf("\"", k);
			string a = s.Substring(k, l - k);
			return HttpUtility.UrlEncodeUnicode(a);
		}

		#endregion

		#region Public Methods

		public bool CheckVATNumberTechnically() {
			return VATNumberCheckerBase.CheckVATNumberTechnically(m_checkVATNumber.VATNrValue);
		}

		#endregion
	}
}
