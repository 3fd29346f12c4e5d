/*
 * Lists every currency except cuNoCurrency, in enum declaration order, as a DataView over two
 * string columns. The columns hold the code text from AsText and the enum's integer value written
 * as a string.
 */
using System;
using System.Collections;
using System.Data;
using Galmelia.Core.Enums;

namespace Galmelia.Core {
	public class CurrencyList {
		public static ICollection GetList() {
			Currency c;
			DataTable currencyTable = new DataTable();
			currencyTable.Columns.Add(new DataColumn("CurrencyName", typeof(string)));
			currencyTable.Columns.Add(new DataColumn("CurrencyIndex", typeof(string)));
			foreach (CurrencyValue cv in System.Enum.GetValues(typeof(CurrencyValue))) {
				c = new Currency(cv);
				if (cv != CurrencyValue.cuNoCurrency) {
					string sc = c.AsText();
					string s = System.Convert.ToString((int)cv);
					DataRow dr = currencyTable.NewRow();
					dr[0] = sc;
					dr[1] = s;
					currencyTable.Rows.Add(dr);
				}
			}
			DataView lv = new DataView(currencyTable);
			return lv;
		}
	}
}
