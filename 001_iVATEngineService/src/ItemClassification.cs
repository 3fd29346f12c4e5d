/*
 * Maps a numeric item classification ID to a fixed engine parameter string and an
 * EngineParameterType through one static lookup that keeps no state. IDs 100 to 127 yield
 * five-character values typed engineParameter1. IDs 200 to 288 yield fifteen- or sixteen-character
 * values typed engineParameter2. IDs 300 to 305 yield two-character values typed engineParameter3.
 * Any other ID falls through to an empty string typed engineParameter1, so callers must test the
 * string rather than the type to detect an unknown ID.
 */
using System;

namespace iVATEngineService
{
    /// <summary>
    /// ItemClassification
    /// </summary>
    public class ItemClassification
    {
        /// <summary>
        /// The class has no fields and its only other member is static, so an instance carries
        /// nothing; the lookup is called as ItemClassification.GetEngineParameterValue without
        /// constructing one.
        /// </summary>
        public ItemClassification()
        {
        }

        /// <summary>
        /// GetEngineParameterValue
        /// </summary>
        /// <param name="itemClassificationId"></param>
        /// <param name="engineParameterValue"></param>
        /// <param name="parameterType"></param>
        public static void GetEngineParameterValue(int itemClassificationId, out string engineParameterValue, out EngineParameterType parameterType)
        {
            // Every branch, default included, assigns both out parameters before break, which C#
            // requires for the method to compile; a new case that sets only one of them is
            // rejected. Case labels are not in numeric order (274 sits after 253, 287 after 278),
            // so search by label rather than position, and check that a new label is not already
            // used, since a repeated label is a compile error.
            switch (itemClassificationId)
            {
                // IDs 100 through 127 form one contiguous block of 28 cases, each returning a
                // five-character value with engineParameter1; for example 100 returns "AAAA0" and
                // 127 returns "AAAJ0". ID 128 has no case and gets the default.
                case 100:
                    {
                        engineParameterValue = "AAAA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 101:
                    {
                        engineParameterValue = "AAAB0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 102:
                    {
                        engineParameterValue = "AABA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 103:
                    {
                        engineParameterValue = "AACA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 104:
                    {
                        engineParameterValue = "AADA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 105:
                    {
                        engineParameterValue = "AAEA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 106:
                    {
                        engineParameterValue = "AAFA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 107:
                    {
                        engineParameterValue = "AAGA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 108:
                    {
                        engineParameterValue = "AAHA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 109:
                    {
                        engineParameterValue = "AAIA0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 110:
                    {
                        engineParameterValue = "AB0A0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 111:
                    {
                        engineParameterValue = "AC0A0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 112:
                    {
                        // All 28 values in the engineParameter1 block are different strings, so
                        // within that type each value maps back to exactly one ID from 100 to 127.
                        engineParameterValue = "B000A";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 113:
                    {
                        engineParameterValue = "B000B";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 114:
                    {
                        engineParameterValue = "B000C";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 115:
                    {
                        engineParameterValue = "C0000";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 116:
                    {
                        engineParameterValue = "D0000";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 117:
                    {
                        engineParameterValue = "E0000";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 118:
                    {
                        engineParameterValue = "F0000";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 119:
                    {
                        // Value strings do not follow ID order: 119 gives "AAAC0", which sorts
                        // between the values of 101 and 102 even though its ID comes after 118, so
                        // code that sorts or compares the values cannot rely on the ID order.
                        engineParameterValue = "AAAC0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 120:
                    {
                        engineParameterValue = "AAAD0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 121:
                    {
                        engineParameterValue = "G0000";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 122:
                    {
                        engineParameterValue = "AAAE0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 123:
                    {
                        engineParameterValue = "AAAF0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 124:
                    {
                        engineParameterValue = "AAAG0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 125:
                    {
                        engineParameterValue = "AAAH0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 126:
                    {
                        engineParameterValue = "AAAI0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                case 127:
                    {
                        engineParameterValue = "AAAJ0";
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
                // IDs 200 through 288 form the engineParameter2 block, with all 89 labels present
                // and no gaps; for example 200 returns "AA000A00000000A". The IDs 128 to 199
                // between the blocks have no case and return the default.
                case 200:
                    {
                        engineParameterValue = "AA000A00000000A";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 201:
                    {
                        engineParameterValue = "AA000A00000000B";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 202:
                    {
                        engineParameterValue = "AA000A00000000C";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 203:
                    {
                        engineParameterValue = "AA000B00000000A";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 204:
                    {
                        engineParameterValue = "AA000B00000000B";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 205:
                    {
                        engineParameterValue = "AA000B00000000C";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 206:
                    {
                        engineParameterValue = "AB00000000000A0";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 207:
                    {
                        engineParameterValue = "AB00000000000B0";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 208:
                    {
                        engineParameterValue = "AB00000000000C0";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 209:
                    {
                        engineParameterValue = "AC0000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 210:
                    {
                        engineParameterValue = "B00000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 211:
                    {
                        engineParameterValue = "C0A000A00000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 212:
                    {
                        engineParameterValue = "C0A000B00000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 213:
                    {
                        engineParameterValue = "C0B000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 214:
                    {
                        engineParameterValue = "C0C000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 215:
                    {
                        engineParameterValue = "C0D000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 216:
                    {
                        engineParameterValue = "C0E0000A0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 217:
                    {
                        engineParameterValue = "C0E0000B0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 218:
                    {
                        engineParameterValue = "C0E0000C0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 219:
                    {
                        engineParameterValue = "C0E0000D0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 220:
                    {
                        engineParameterValue = "C0E0000E0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 221:
                    {
                        engineParameterValue = "C0E0000F0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 222:
                    {
                        engineParameterValue = "C0E0000G0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 223:
                    {
                        engineParameterValue = "C0E0000H0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 224:
                    {
                        engineParameterValue = "C0E0000I0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 225:
                    {
                        engineParameterValue = "C0E0000J0000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 226:
                    {
                        engineParameterValue = "C0F00000A000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 227:
                    {
                        engineParameterValue = "C0F00000B000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 228:
                    {
                        engineParameterValue = "C0G000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 229:
                    {
                        engineParameterValue = "C0H000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 230:
                    {
                        engineParameterValue = "C0I000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 231:
                    {
                        engineParameterValue = "C0J000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 232:
                    {
                        engineParameterValue = "C0K000000A00000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 233:
                    {
                        engineParameterValue = "C0K000000B00000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 234:
                    {
                        engineParameterValue = "C0L000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 235:
                    {
                        engineParameterValue = "C0M000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 236:
                    {
                        engineParameterValue = "C0N000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 237:
                    {
                        engineParameterValue = "D00000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 238:
                    {
                        engineParameterValue = "E00A00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 239:
                    {
                        engineParameterValue = "E00B00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 240:
                    {
                        engineParameterValue = "E00C00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 241:
                    {
                        engineParameterValue = "E00D00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 242:
                    {
                        engineParameterValue = "E00E00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 243:
                    {
                        engineParameterValue = "E00F00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 244:
                    {
                        engineParameterValue = "E00G00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 245:
                    {
                        engineParameterValue = "E00H000000A0000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 246:
                    {
                        engineParameterValue = "E00H000000B0000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 247:
                    {
                        engineParameterValue = "E00I00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 248:
                    {
                        engineParameterValue = "E00J00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 249:
                    {
                        engineParameterValue = "E00K00000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 250:
                    {
                        engineParameterValue = "F000B0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 251:
                    {
                        engineParameterValue = "F000C0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 252:
                    {
                        engineParameterValue = "F000D0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 253:
                    {
                        engineParameterValue = "F000E0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // 274 is placed here, out of numeric order, and returns exactly the same string
                // and type as 253, so a caller receiving "F000E0000000000" with engineParameter2
                // cannot tell which of the two IDs produced it.
                case 274:
                    {
                        engineParameterValue = "F000E0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // Numbering resumes at 254 after the out-of-place 274, and 254 through 273 then
                // follow in sequence.
                case 254:
                    {
                        engineParameterValue = "G00000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 255:
                    {
                        engineParameterValue = "H00000000000A00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 256:
                    {
                        engineParameterValue = "H00000000000B00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 257:
                    {
                        engineParameterValue = "H00000000000C00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 258:
                    {
                        engineParameterValue = "H00000000000D00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 259:
                    {
                        engineParameterValue = "H00000000000E00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 260:
                    {
                        engineParameterValue = "H00000000000F00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 261:
                    {
                        engineParameterValue = "H00000000000G00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 262:
                    {
                        engineParameterValue = "H00000000000H00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 263:
                    {
                        engineParameterValue = "H00000000000I00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 264:
                    {
                        engineParameterValue = "H00000000000J00";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 265:
                    {
                        engineParameterValue = "I0000000000A000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 266:
                    {
                        engineParameterValue = "I0000000000B000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 267:
                    {
                        engineParameterValue = "I0000000000C000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 268:
                    {
                        engineParameterValue = "I0000000000D000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 269:
                    {
                        engineParameterValue = "I0000000000E000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 270:
                    {
                        engineParameterValue = "I0000000000F000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 271:
                    {
                        engineParameterValue = "I0000000000I000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 272:
                    {
                        engineParameterValue = "J00000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 273:
                    {
                        engineParameterValue = "K00000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // 275 and 276 are listed after 272 and 273, but only the label decides the result,
                // so moving these cases elsewhere in the switch would change nothing.
                case 275:
                    {
                        engineParameterValue = "I0000000000G000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 276:
                    {
                        engineParameterValue = "I0000000000H000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 277:
                    {
                        // Several values from here on are sixteen characters long rather than
                        // fifteen: 277, 278, 279, 287 and 280 to 285 return sixteen characters,
                        // while 286 and 288 return fifteen. Code that handles engineParameter2
                        // values must therefore not assume a fixed length.
                        engineParameterValue = "M000000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 278:
                    {
                        engineParameterValue = "N000000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // 287 sits between 278 and 279 instead of after 286; as with every case, its
                // position has no effect on the result.
                case 287:
                    {
                        engineParameterValue = "O000000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 279:
                    {
                        engineParameterValue = "P000000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 280:
                    {
                        // 280 to 285 each return the value of 254 with one extra trailing
                        // character. They differ from 254 and from each other, but a prefix match
                        // on 254's value would also match all six of them.
                        engineParameterValue = "G00000000000000A";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 281:
                    {
                        engineParameterValue = "G00000000000000B";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 282:
                    {
                        engineParameterValue = "G00000000000000C";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 283:
                    {
                        engineParameterValue = "G00000000000000D";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 284:
                    {
                        engineParameterValue = "G00000000000000E";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 285:
                    {
                        engineParameterValue = "G00000000000000F";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                case 286:
                    {
                        engineParameterValue = "F000A0000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // 288 is the highest engineParameter2 ID; 289 to 299 have no case and reach the
                // default.
                case 288:
                    {
                        engineParameterValue = "C0O000000000000";
                        parameterType = EngineParameterType.engineParameter2;
                        break;
                    }
                // IDs 300 to 305 form the engineParameter3 block of two-character values, with 300
                // giving "AA" up to 305 giving "AF"; 306 and above reach the default.
                case 300:
                    {
                        engineParameterValue = "AA";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                case 301:
                    {
                        engineParameterValue = "AB";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                case 302:
                    {
                        engineParameterValue = "AC";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                case 303:
                    {
                        engineParameterValue = "AD";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                case 304:
                    {
                        engineParameterValue = "AE";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                case 305:
                    {
                        engineParameterValue = "AF";
                        parameterType = EngineParameterType.engineParameter3;
                        break;
                    }
                // Any ID not listed lands here, including 0, negative values, 128 to 199, 289 to
                // 299 and anything above 305; no exception is thrown.
                default:
                    {
                        // The empty string is the only signal of an unknown ID, because the type
                        // set on the next line is the same engineParameter1 that IDs 100 to 127
                        // return. For example, 150 yields an empty string with engineParameter1.
                        engineParameterValue = String.Empty;
                        parameterType = EngineParameterType.engineParameter1;
                        break;
                    }
            }
        }
    }
}
