/*
 * Wraps one USStateValue and converts between the enum value, its two-letter abbreviation and the
 * full state name. The abbreviation is not stored anywhere: GetAbbrev cuts it out of the enum
 * member's name, and the string constructor finds a state by calling GetAbbrev on a temporary
 * USState for every enum value. USStateList uses USStateToText to fill a state pick list. The
 * integer value 0 is treated as "no state" throughout: it has no abbreviation and is skipped by
 * the list.
 */
using System;
using System.Windows.Forms;
using Galmelia.Core.Enums;

namespace Galmelia.Core
{
    public class USState
    {

        private USStateValue FUSStateValue;

        public USState(USStateValue ActualUSState)
        {
            FUSStateValue = (USStateValue) ActualUSState;
        }

        /// <summary>
        /// Parses an abbreviation such as "ca" or "CA". Null and the empty string both give
        /// usNoState. Any other text that matches no state throws.
        /// </summary>
        public USState(String USStateAbbrev)
        {
            // A null input passes the first test and fails the second, so it ends in the else
            // branch just like the empty string.
            if ((USStateAbbrev != string.Empty) && (USStateAbbrev != null))
            {
                bool lUSStateFound = false;
                foreach (USStateValue lUSState in Enum.GetValues(typeof(USStateValue)))
                {
                    USState lTestUSState = new USState(lUSState);
                    // The comparison ignores case, so "ny" matches the "Ny" that GetAbbrev returns
                    // for usNy. The zero-valued member returns "", and that never equals the
                    // non-empty input reached here.
                    if ((string.Compare(lTestUSState.GetAbbrev(), USStateAbbrev, true) ==  0))
                    {
                        FUSStateValue = lUSState;
                        lUSStateFound = true;
                        break;
                    }
                }
                // Unknown abbreviations are not mapped to usNoState; the constructor throws
                // instead. Callers must catch this if they accept free text.
                if ((!(lUSStateFound)))
                {
                    throw new Exception("Invalid state");
                }
            }
            else
            {
                FUSStateValue = USStateValue.usNoState;
            }
        }

        public USStateValue Value
        {
            get
            {
                return FUSStateValue;
            }
            set
            {
                this.FUSStateValue = value;
            }
        }

        /// <summary>
        /// Gives the English state name. Any value not listed here gives "---", and that includes
        /// usNoState and values cast from unknown integers.
        /// </summary>
        public String USStateToText()
        {
            switch (FUSStateValue)
            {
                case USStateValue.usAl:
                    return "Alabama";
                case USStateValue.usAk:
                    return "Alaska";
                case USStateValue.usAz:
                    return "Arizona";
                case USStateValue.usAr:
                    return "Arkansas";
                case USStateValue.usCa:
                    return "California";
                case USStateValue.usCo:
                    return "Colorado";
                case USStateValue.usCt:
                    return "Connecticut";
                case USStateValue.usDc:
                    return "District of Columbia";
                case USStateValue.usDe:
                    return "Delaware";
                case USStateValue.usFl:
                    return "Florida";
                case USStateValue.usGa:
                    return "Georgia";
                case USStateValue.usHi:
                    return "Hawaii";
                case USStateValue.usId:
                    return "Idaho";
                case USStateValue.usIl:
                    return "Illinois";
                case USStateValue.usIn:
                    return "Indiana";
                case USStateValue.usIa:
                    return "Iowa";
                case USStateValue.usKs:
                    return "Kansas";
                case USStateValue.usKy:
                    return "Kentucky";
                case USStateValue.usLa:
                    return "Louisiana";
                case USStateValue.usMe:
                    return "Maine";
                case USStateValue.usMd:
                    return "Maryland";
                case USStateValue.usMa:
                    return "Massachusetts";
                case USStateValue.usMi:
                    return "Michigan";
                case USStateValue.usMn:
                    return "Minnesota";
                case USStateValue.usMs:
                    return "Mississippi";
                case USStateValue.usMo:
                    return "Missouri";
                case USStateValue.usMt:
                    return "Montana";
                case USStateValue.usNe:
                    return "Nebraska";
                case USStateValue.usNv:
                    return "Nevada";
                case USStateValue.usNh:
                    return "New Hampshire";
                case USStateValue.usNj:
                    return "New Jersey";
                case USStateValue.usNm:
                    return "New Mexico";
                case USStateValue.usNy:
                    return "New York";
                case USStateValue.usNc:
                    return "North Carolina";
                case USStateValue.usNd:
                    return "North Dakota";
                case USStateValue.usOh:
                    return "Ohio";
                case USStateValue.usOk:
                    return "Oklahoma";
                case USStateValue.usOr:
                    return "Oregon";
                case USStateValue.usPa:
                    return "Pennsylvania";
                case USStateValue.usRi:
                    return "Rhode Island";
                case USStateValue.usSc:
                    return "South Carolina";
                case USStateValue.usSd:
                    return "South Dakota";
                case USStateValue.usTn:
                    return "Tennessee";
                case USStateValue.usTx:
                    return "Texas";
                case USStateValue.usUt:
                    return "Utah";
                case USStateValue.usVt:
                    return "Vermont";
                case USStateValue.usVa:
                    return "Virginia";
                case USStateValue.usWa:
                    return "Washington";
                  case USStateValue.usWv:
                    return "West Virginia";
                case USStateValue.usWi:
                    return "Wisconsin";
                case USStateValue.usWy:
                    return "Wyoming";                
            }
            return "---";
        }

        /// <summary>
        /// Builds the abbreviation from the enum member's name. This depends on every non-zero
        /// member being named "us" followed by exactly two letters.
        /// </summary>
        public String GetAbbrev()
        {
            String lAbbrev = string.Empty;
            // The member with integer value 0 yields an empty string rather than a substring of
            // its name.
            if ((((int)FUSStateValue)!= 0))
            {
                lAbbrev = FUSStateValue.ToString();
                // Skips the two-character "us" prefix and keeps the next two characters, so "usCa"
                // gives "Ca". The result keeps the casing of the member name.
                lAbbrev = lAbbrev.Substring(2, 2);
            }
            return lAbbrev;
        }

    }

}
