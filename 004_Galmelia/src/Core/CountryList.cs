/*
 * Builds country pick lists from every CountryValue member. The result is either a DataView over a
 * two-column string table (localized name, enum number) or a List of Country objects. A list mode
 * chooses the filter and the order: some modes sort by the name for the given language and
 * translation file, while others keep enum declaration order or put chosen countries first.
 * Country.IsMemberState drives the European split. laNoCountry is left out by every mode's filter
 * and only comes back as a leading entry when includeNoCountry is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galmelia.Core.Enums;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;

namespace Galmelia.Core {
	public class CountryList {
        /// <summary>
        /// Pairs each enum value with its integer and keeps those the predicate accepts. It then
        /// sorts by localized name with the default string comparer and appends one row per
        /// country, so GetName runs once for the sort and again for the row.
        /// </summary>
        private static void LoadCountries(DataTable dt, System.Predicate<Country> countryFilter, LanguageValue Language, TranslationFile File) {
            (from c in System.Enum.GetValues(typeof(CountryValue)).Cast<CountryValue>().Select(c => new { Country = new Country(c), CountryIndex = System.Convert.ToInt32(c) })
             where countryFilter(c.Country)
             orderby c.Country.GetName(Language, File)
             select c).ToList().ForEach(c => {
                dt.Rows.Add(
                    c.Country.GetName(Language, File),
                    c.CountryIndex.ToString()
                    );
            });
		}
		/// <summary>
		/// Returns a DataView over the columns CountryName and CountryIndex, both strings. A mode
		/// the switch does not handle yields an empty table, apart from the optional laNoCountry
		/// row.
		/// </summary>
		public static ICollection GetList(CountryListMode CountryListOrderBy, LanguageValue Language, TranslationFile File, bool includeNoCountry) {
			DataTable lTable = new DataTable();
			lTable.Columns.Add(new DataColumn("CountryName", typeof(string)));
			lTable.Columns.Add(new DataColumn("CountryIndex", typeof(string)));
			switch (CountryListOrderBy) {
                case CountryListMode.coNone:
                    LoadCountries(lTable, country => country.Value != CountryValue.laNoCountry, Language, File); break;
                case CountryListMode.coEuropean:
                    LoadCountries(lTable, country => country.Value != CountryValue.laNoCountry && country.IsMemberState(), Language, File); break;
				case CountryListMode.coNonEuropean:
					// Unlike the two sorted modes above, this mode adds non-member countries in
					// enum declaration order.
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						if ((cv != CountryValue.laNoCountry) && (Country.IsMemberState() == false)) {
                            lTable.Rows.Add(
                                Country.GetName(Language, File),
                                System.Convert.ToInt32(cv).ToString()
                                );
						}
					}
					break;
				case CountryListMode.coNorthAmerica:
					#region Northern America
					// The United States and then Canada are fixed as the first two rows, ahead of
					// the member states, which keep enum order.
					CountryValue lValue = CountryValue.laUS;
					Country lCountry = new Country(lValue);
					DataRow US = lTable.NewRow();
					US[0] = lCountry.GetName(Language, File);
					US[1] = System.Convert.ToInt32(lValue).ToString();
					lTable.Rows.Add(US);
					lValue = CountryValue.laCA;
					lCountry = new Country(lValue);
					DataRow CA = lTable.NewRow();
					CA[0] = lCountry.GetName(Language, File);
					CA[1] = System.Convert.ToInt32(lValue).ToString();
					lTable.Rows.Add(CA);
					#endregion
					#region Default - first item
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						if ((cv != CountryValue.laNoCountry) && (Country.IsMemberState() == true)) {
							DataRow dr = lTable.NewRow();
							dr[0] = Country.GetName(Language, File);
							dr[1] = System.Convert.ToInt32(cv).ToString();
							lTable.Rows.Add(dr);
						}
					}
					#endregion
					#region Rest of countries
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						// CA and US are skipped because they are already at the top, and UM is
						// left out of this mode entirely.
						if ((cv != CountryValue.laNoCountry) && (Country.IsMemberState() == false)
							&& (cv != CountryValue.laCA) && (cv != CountryValue.laUS) && (cv != CountryValue.laUM)) {
							DataRow dr = lTable.NewRow();
							dr[0] = Country.GetName(Language, File);
							dr[1] = System.Convert.ToInt32(cv).ToString();
							lTable.Rows.Add(dr);
						}
					}
					#endregion
					break;
				case CountryListMode.coAllEuropeFirst:
					#region Default - first item
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						if ((cv != CountryValue.laNoCountry) && (Country.IsMemberState() == true)) {
							DataRow dr = lTable.NewRow();
							dr[0] = Country.GetName(Language, File);
							dr[1] = System.Convert.ToInt32(cv).ToString();
							lTable.Rows.Add(dr);
						}
					}
					#endregion
					#region Rest of countries
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						// Every non-member except UM follows the member states, so with N members
						// the first outside country sits at index N.
						if ((cv != CountryValue.laNoCountry) && (Country.IsMemberState() == false)
							&& (cv != CountryValue.laUM)) {
							DataRow dr = lTable.NewRow();
							dr[0] = Country.GetName(Language, File);
							dr[1] = System.Convert.ToInt32(cv).ToString();
							lTable.Rows.Add(dr);
						}
					}
					#endregion
					break;
				case CountryListMode.coEuropeExtended:
					#region European Countries + US
					foreach (CountryValue cv in System.Enum.GetValues(typeof(CountryValue))) {
						Country Country = new Country(cv);
						if (cv != CountryValue.laNoCountry) { // not "None"
							// Takes the member states plus the three named countries, in enum
							// order, with no sort applied.
							if ((Country.IsMemberState() == true)
								|| (cv == CountryValue.laUS)
								|| (cv == CountryValue.laCH)
								|| (cv == CountryValue.laNO)
								) {
								DataRow dr = lTable.NewRow();
								dr[0] = Country.GetName(Language, File);
								dr[1] = System.Convert.ToInt32(cv).ToString();
								lTable.Rows.Add(dr);
							}
						}
					}
					#endregion
					break;
			}
			#region Finalization
			// Inserted at index 0 after the other rows are built, so it stays first whatever the
			// mode's ordering.
			if (includeNoCountry) { // Insert blank item to the list
				Country Country = new Country(CountryValue.laNoCountry);
				DataRow dr = lTable.NewRow();
				dr[0] = Country.GetName(Language, File);
				dr[1] = System.Convert.ToInt32(Country.Value).ToString();
				lTable.Rows.InsertAt(dr, 0);
			}
			DataView lv = new DataView(lTable);
			#endregion
			return lv;
		}

		/// <summary>
		/// Applies the same filter and sort as LoadCountries but returns Country objects. The
		/// predicate, not this method, decides whether laNoCountry is included.
		/// </summary>
		private static List<Country> FilterCountries(System.Predicate<Country> countryFilter, LanguageValue Language, TranslationFile File) {
			return System.Enum.GetValues(typeof(CountryValue)).Cast<CountryValue>().Select(c => new Country(c))
				.Where(c => countryFilter(c))
				.OrderBy(c => c.GetName(Language,File)).ToList();
		}

		/// <summary>
		/// Gets generic Country List
		/// </summary>
		public static IList<Country> GetGenericList(CountryListMode CountryListOrderBy, LanguageValue Language, TranslationFile File, bool includeNoCountry) {
			List<Country> CountryList = new List<Country>();
			// Only the three sorted modes are supported. coEuropeExtended and every other mode,
			// including coNorthAmerica and coAllEuropeFirst, throw NotImplementedException.
			switch (CountryListOrderBy) {
                case CountryListMode.coNone:
                    CountryList = FilterCountries(c => c.Value != CountryValue.laNoCountry, Language, File);
                    break;
                case CountryListMode.coEuropean:
                    CountryList = FilterCountries(c => (c.Value != CountryValue.laNoCountry) && c.IsMemberState(), Language, File);
                    break;
                case CountryListMode.coNonEuropean:
                    CountryList = FilterCountries(c => (c.Value != CountryValue.laNoCountry) && (c.IsMemberState() == false), Language, File);
                    break;
                case CountryListMode.coEuropeExtended:
                default:
                    throw new System.NotImplementedException();
			}
			if (includeNoCountry) { // Insert blank item to the list
				// Added after sorting, so the no-country entry is first when requested.
				CountryList.Insert(0, new Country(CountryValue.laNoCountry));
			}
			return CountryList;
		}
	}
}
