/*
 * Translates a textual engine parameter code into an integer classification number by exact,
 * case-insensitive comparison against a fixed list of literals. Five-character codes map into the
 * range 100 to 118, and the longer codes map into the range 200 to 289. No code in the list maps
 * to 274, 275 or 276. Any non-null text not in the list yields 0, so callers get a value, not an
 * exception, for an unknown code.
 */
using System;
using Galmelia.Globalization;

namespace Galmelia.Engine
{
    /// <summary>
    /// Holds only the static lookup and keeps no instance state, so the method can be called
    /// without creating an object.
    /// </summary>
    public class ItemClassificationCode
    {
        /// <summary>
        /// Returns the number paired with the literal equal to the upper-cased input, or 0 when no
        /// literal is equal. Each literal appears once in the list, so the order of the checks
        /// never changes the result, and a new entry only needs a string that is not used yet. An
        /// unknown code is compared against every literal before it falls through.
        /// </summary>
        public static int ConvertFromEngineParameter(string engineParameterText)
        {
            // Upper-casing with the invariant culture makes aaab0 and AAAB0 give the same result,
            // 101, whatever the machine culture is. Nothing else is normalised: surrounding spaces
            // are kept, so " AAAA0" yields 0. A null argument throws NullReferenceException here,
            // before any comparison.
            engineParameterText = engineParameterText.ToUpperInvariant();

            // The five-character codes are numbered consecutively from 100 in the order listed, so
            // the last one, F0000, gives 118.
            if (engineParameterText == "AAAA0")
                return 100;
            if (engineParameterText == "AAAB0")
                return 101;
            if (engineParameterText == "AABA0")
                return 102;
            if (engineParameterText == "AACA0")
                return 103;
            if (engineParameterText == "AADA0")
                return 104;
            if (engineParameterText == "AAEA0")
                return 105;
            if (engineParameterText == "AAFA0")
                return 106;
            if (engineParameterText == "AAGA0")
                return 107;
            if (engineParameterText == "AAHA0")
                return 108;
            if (engineParameterText == "AAIA0")
                return 109;
            if (engineParameterText == "AB0A0")
                return 110;
            if (engineParameterText == "AC0A0")
                return 111;
            if (engineParameterText == "B000A")
                return 112;
            if (engineParameterText == "B000B")
                return 113;
            if (engineParameterText == "B000C")
                return 114;
            if (engineParameterText == "C0000")
                return 115;
            if (engineParameterText == "D0000")
                return 116;
            if (engineParameterText == "E0000")
                return 117;
            if (engineParameterText == "F0000")
                return 118;
            // The fifteen-character codes start at 200. Their numbers mostly follow the listing
            // order, but several entries further down break that run, so a value cannot be
            // inferred from its neighbours.
            if (engineParameterText == "AA000A00000000A")
                return 200;
            if (engineParameterText == "AA000A00000000B")
                return 201;
            if (engineParameterText == "AA000A00000000C")
                return 202;
            if (engineParameterText == "AA000B00000000A")
                return 203;
            if (engineParameterText == "AA000B00000000B")
                return 204;
            if (engineParameterText == "AA000B00000000C")
                return 205;
            if (engineParameterText == "AB00000000000A0")
                return 206;
            if (engineParameterText == "AB00000000000B0")
                return 207;
            if (engineParameterText == "AB00000000000C0")
                return 208;
            if (engineParameterText == "AC0000000000000")
                return 209;
            if (engineParameterText == "B00000000000000")
                return 210;
            if (engineParameterText == "C0A000A00000000")
                return 211;
            if (engineParameterText == "C0A000B00000000")
                return 212;
            if (engineParameterText == "C0B000000000000")
                return 213;
            if (engineParameterText == "C0C000000000000")
                return 214;
            if (engineParameterText == "C0D000000000000")
                return 215;
            if (engineParameterText == "C0E0000A0000000")
                return 216;
            if (engineParameterText == "C0E0000B0000000")
                return 217;
            if (engineParameterText == "C0E0000C0000000")
                return 218;
            if (engineParameterText == "C0E0000D0000000")
                return 219;
            if (engineParameterText == "C0E0000E0000000")
                return 220;
            if (engineParameterText == "C0E0000F0000000")
                return 221;
            if (engineParameterText == "C0E0000G0000000")
                return 222;
            if (engineParameterText == "C0E0000H0000000")
                return 223;
            if (engineParameterText == "C0E0000I0000000")
                return 224;
            if (engineParameterText == "C0E0000J0000000")
                return 225;
            if (engineParameterText == "C0F00000A000000")
                return 226;
            if (engineParameterText == "C0F00000B000000")
                return 227;
            if (engineParameterText == "C0G000000000000")
                return 228;
            if (engineParameterText == "C0H000000000000")
                return 229;
            if (engineParameterText == "C0I000000000000")
                return 230;
            if (engineParameterText == "C0J000000000000")
                return 231;
            if (engineParameterText == "C0K000000A00000")
                return 232;
            if (engineParameterText == "C0K000000B00000")
                return 233;
            if (engineParameterText == "C0L000000000000")
                return 234;
            if (engineParameterText == "C0M000000000000")
                return 235;
            if (engineParameterText == "C0N000000000000")
                return 236;
            // C0O000000000000 returns 288, not the 237 its position would suggest; 237 belongs to
            // D00000000000000 below.
            if (engineParameterText == "C0O000000000000")
                return 288;
            if (engineParameterText == "D00000000000000")
                return 237;
            if (engineParameterText == "E00A00000000000")
                return 238;
            if (engineParameterText == "E00B00000000000")
                return 239;
            if (engineParameterText == "E00C00000000000")
                return 240;
            if (engineParameterText == "E00D00000000000")
                return 241;
            if (engineParameterText == "E00E00000000000")
                return 242;
            if (engineParameterText == "E00F00000000000")
                return 243;
            if (engineParameterText == "E00G00000000000")
                return 244;
            if (engineParameterText == "E00H000000A0000")
                return 245;
            if (engineParameterText == "E00H000000B0000")
                return 246;
            if (engineParameterText == "E00I00000000000")
                return 247;
            if (engineParameterText == "E00J00000000000")
                return 248;
            if (engineParameterText == "E00K00000000000")
                return 249;
            // The F000 block here starts at F000B with 250; F000A is matched much later and
            // returns 286.
            if (engineParameterText == "F000B0000000000")
                return 250;
            if (engineParameterText == "F000C0000000000")
                return 251;
            if (engineParameterText == "F000D0000000000")
                return 252;
            if (engineParameterText == "F000E0000000000")
                return 253;
            // G00000000000000 is matched only by exact equality, so the sixteen-character codes
            // that extend it further down, such as G00000000000000A for 280, are separate keys and
            // never collide with it.
            if (engineParameterText == "G00000000000000")
                return 254;
            if (engineParameterText == "H00000000000A00")
                return 255;
            if (engineParameterText == "H00000000000B00")
                return 256;
            if (engineParameterText == "H00000000000C00")
                return 257;
            if (engineParameterText == "H00000000000D00")
                return 258;
            if (engineParameterText == "H00000000000E00")
                return 259;
            if (engineParameterText == "H00000000000F00")
                return 260;
            if (engineParameterText == "H00000000000G00")
                return 261;
            if (engineParameterText == "H00000000000H00")
                return 262;
            if (engineParameterText == "H00000000000I00")
                return 263;
            if (engineParameterText == "H00000000000J00")
                return 264;
            if (engineParameterText == "I0000000000A000")
                return 265;
            if (engineParameterText == "I0000000000B000")
                return 266;
            if (engineParameterText == "I0000000000C000")
                return 267;
            if (engineParameterText == "I0000000000D000")
                return 268;
            if (engineParameterText == "I0000000000E000")
                return 269;
            if (engineParameterText == "I0000000000F000")
                return 270;
            if (engineParameterText == "I0000000000G000")
                return 271;
            if (engineParameterText == "J00000000000000")
                return 272;
            if (engineParameterText == "K00000000000000")
                return 273;
            if (engineParameterText == "M00000000000000")
                return 277;
            if (engineParameterText == "N00000000000000")
                return 278;
            // O00000000000000 returns 287, out of step with N at 278 and P at 279 around it.
            if (engineParameterText == "O00000000000000")
                return 287;
            if (engineParameterText == "P00000000000000")
                return 279;
            // These sixteen-character codes are the longest accepted, and they run from 280 to 285
            // for the suffixes A to F.
            if (engineParameterText == "G00000000000000A")
                return 280;
            if (engineParameterText == "G00000000000000B")
                return 281;
            if (engineParameterText == "G00000000000000C")
                return 282;
            if (engineParameterText == "G00000000000000D")
                return 283;
            if (engineParameterText == "G00000000000000E")
                return 284;
            if (engineParameterText == "G00000000000000F")
                return 285;
            // The last two entries add 286 for F000A0000000000 and 289 for E00L00000000000,
            // extending the F000 and E00 groups from outside their blocks.
            if (engineParameterText == "F000A0000000000")
                return 286;
            if (engineParameterText == "E00L00000000000")
                return 289;
            // Reached for every string that equals none of the literals, including codes with a
            // trailing space or an extra character. 0 lies outside both the 100 and the 200
            // ranges, so callers can tell it apart from a real classification.
            return 0;
        }

    }
}
