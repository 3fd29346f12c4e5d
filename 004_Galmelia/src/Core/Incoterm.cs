/*
 * Turns IncotermValue names into three-letter codes and lists them all as a DataView whose two
 * columns both hold that code.
 */
using System;
using System.Collections;
using System.Data;
using Galmelia.Core.Enums;

namespace Galmelia.Core {
	public class Incoterm {
		/// <summary>
		/// Takes characters 2 to 4 of the enum name, so a five-letter name like ciABC gives ABC.
		/// Names shorter than five letters throw.
		/// </summary>
		public static String ToString(IncotermValue Value) {
			string sCi = Value.ToString();
			return (sCi.Substring(2, 3)); // cut off "ci" prefix
		}

		public static ICollection FillListWithIncoterms() {
			DataTable IncotermTable = new DataTable();
			IncotermTable.Columns.Add(new DataColumn("IncotermName", typeof(string)));
			IncotermTable.Columns.Add(new DataColumn("IncotermIndex", typeof(string)));
			foreach (IncotermValue i in System.Enum.GetValues(typeof(IncotermValue))) {
				string sc = ToString(i);
				string s = i.ToString().Substring(2, 3);
				DataRow dr = IncotermTable.NewRow();
				dr[0] = sc;
				dr[1] = s;
				IncotermTable.Rows.Add(dr);
			}
			DataView lv = new DataView(IncotermTable);
			return lv;
		}
	}
}
