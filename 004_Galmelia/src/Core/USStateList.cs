/*
 * Builds a bindable list of US states, one row per non-zero USStateValue. Each row holds the
 * display name from USState and the enum's integer value as text.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Galmelia.Core.Enums;

namespace Galmelia.Core
{
    public class USStateList
    {

        public USStateList()
        {
        }

        public static ICollection GetList()
        {
            DataTable lUSStateList = new DataTable();
            // Define columns.
            lUSStateList.Columns.Add(new DataColumn("USStateName", typeof(String)));
            lUSStateList.Columns.Add(new DataColumn("USStateIndex", typeof(String)));
            // Enum.GetValues returns the members sorted by their underlying value, so rows appear
            // in that order and not alphabetically by name.
            foreach (USStateValue lUSStateItem in Enum.GetValues(typeof(USStateValue)))
            {
                USState lUSState = new USState(lUSStateItem);
                // The zero value, which means no state, is left out of the list.
                if ((((int)lUSStateItem)!=0))
                {
                    String sCurrentUSState = lUSState.USStateToText();
                    // Stored as a string, so the selected value must be converted back to int
                    // before it is cast to USStateValue.
                    String lacCurrentUSState = Convert.ToString((int)lUSStateItem);
                    DataRow nr = lUSStateList.NewRow();
                    nr[0] = sCurrentUSState;
                    nr[1] = lacCurrentUSState;
                    lUSStateList.Rows.Add(nr);
                }
            }

            // A DataView is returned because it implements ICollection and can be bound directly
            // to list controls.
            return new DataView(lUSStateList);
        }
    }
}
