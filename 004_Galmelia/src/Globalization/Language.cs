/*
 * Wraps one LanguageValue and converts it to and from short language codes, a display text, a
 * numeric ID and a column position in the translation file. The value is fixed at construction,
 * from an enum value, a code string or a CultureInfo. Every string path goes through
 * CodeToLanguageValue, which falls back to English for unknown codes. AsText asks a
 * TranslationFile for a text. TranslationFile in turn builds Language objects and calls
 * GetLanguageFileIndex to pick which translation column to read, so the column numbers here must
 * match the layout of the loaded file.
 */
using System;
using System.Text;

using Galmelia.Globalization.Enums;

namespace Galmelia.Globalization
{
	public class Language
    {
        /// <summary>
        /// Set once by a constructor and never changed afterwards, so a Language instance cannot
        /// change its language.
        /// </summary>
        private readonly LanguageValue m_LanguageValue;

		public Language(LanguageValue ActualLanguage)
		{
            m_LanguageValue = ActualLanguage;
		}

        /// <summary>
        /// Accepts a two-letter code such as "DK" or "da", or a five-character culture name such as
        /// "da-DK". The culture name is reduced to its language part through CultureInfo, so
        /// "da-DK" becomes "da" and then taDanish. Any other string, including longer names like
        /// "zh-Hant", goes straight to CodeToLanguageValue and, if unrecognised, yields English. A
        /// null code throws at the IndexOf call.
        /// </summary>
        public Language(string languageCode)
        {
            // The hyphen may not be the first character and the string must be exactly five
            // characters, the "xx-YY" shape. A five-character name that CultureInfo does not know
            // makes its constructor throw.
            if(languageCode.IndexOf("-") > 0 && languageCode.Length == 5)
            {
                System.Globalization.CultureInfo aCultureInfo = new System.Globalization.CultureInfo(languageCode);
                m_LanguageValue = CodeToLanguageValue(aCultureInfo.TwoLetterISOLanguageName);
            }
            else
            {
                m_LanguageValue = CodeToLanguageValue(languageCode);
            }
        }

        /// <summary>
        /// Uses only the neutral language of the culture, so "fr-BE" and "fr-FR" both give
        /// taFrench. Languages that CodeToLanguageValue does not map give taEnglish.
        /// </summary>
        public Language(System.Globalization.CultureInfo aCultureInfo)
        {
            m_LanguageValue = CodeToLanguageValue(aCultureInfo.TwoLetterISOLanguageName);
        }

        public LanguageValue Value
        {
            get
            {
                return m_LanguageValue;
            }
        }

        /// <summary>
        /// Every code LanguageValueToCode returns for a listed language is matched again by
        /// CodeToLanguageValue, so new Language(x.ValueCode) gives back the same Value.
        /// </summary>
        public string ValueCode
        {
            get
            {
                return LanguageValueToCode(m_LanguageValue);
            }
        }

        /// <summary>
        /// Returns the text stored under the string ID that the switch picks for this instance's
        /// language, read in the column for languageValue. LanguageList shows this as the
        /// language's name. For example, a Dutch instance asked with taFrench reads string 174 in
        /// the French column. Values without a case, and IDs missing from the file, give an empty
        /// string.
        /// </summary>
        public string AsText(TranslationFile file, LanguageValue languageValue)
		{
			string result = "";

            // Each case passes a different string ID and the IDs are not contiguous, so adding a
            // language needs both a case here and a matching "Strings|" row in the file.
            switch(m_LanguageValue)
			{
				case LanguageValue.taDutch:  
					result = file.GetString(174, languageValue);
                    break;
				case LanguageValue.taFrench:
                    result = file.GetString(175, languageValue);
					break;
                case LanguageValue.taEnglish:
                    result = file.GetString(177, languageValue);
					break;
                case LanguageValue.taSpanish:
                    result = file.GetString(179, languageValue);
					break;
                case LanguageValue.taGerman:
                    result = file.GetString(176, languageValue);
                    break;
                case LanguageValue.taPortuguese:
                    result = file.GetString(184, languageValue);
					break;
                case LanguageValue.taItalian:
                    result = file.GetString(178, languageValue);
					break;
                case LanguageValue.taFinnish:
                    result = file.GetString(182, languageValue);
					break;
                case LanguageValue.taGreek:
                    result = file.GetString(180, languageValue);
					break;
                case LanguageValue.taDanish:
                    result = file.GetString(181, languageValue);
					break;
                case LanguageValue.taSwedish:
                    result = file.GetString(183, languageValue);
					break;
                case LanguageValue.taBulgarian:
                    result = file.GetString(1066, languageValue);
					break;
                case LanguageValue.taEstonian:
                    result = file.GetString(1067, languageValue);
					break;
                case LanguageValue.taHungarian:
                    result = file.GetString(1068, languageValue);
                    break;
                case LanguageValue.taLatvian:
                    result = file.GetString(1069, languageValue);
					break;
                case LanguageValue.taLithuanian:
                    result = file.GetString(1070, languageValue);
					break;
                case LanguageValue.taPolish:
                    result = file.GetString(1071, languageValue);
					break;
                case LanguageValue.taRumanian:
                    result = file.GetString(1072, languageValue);
					break;
                case LanguageValue.taSlovakian:
                    result = file.GetString(1073, languageValue);
					break;
                case LanguageValue.taSlovenian:
                    result = file.GetString(1074, languageValue);
					break;
                case LanguageValue.taCzech:
                    result = file.GetString(1075, languageValue);
					break;
                case LanguageValue.taMaltese:
                    result = file.GetString(1076, languageValue);
					break;
                case LanguageValue.taTurkish:
                    result = file.GetString(1077, languageValue);
					break;
			}

			return result;
		}

        /// <summary>
        /// Maps each language to the two-letter code exposed by ValueCode. Several of these codes
        /// differ from the language part of a culture name: Greek gives "GR", Danish "DK", Swedish
        /// "SE", Estonian "EE", Slovenian "SI" and Czech "CZ". Any enum value not listed gives an
        /// empty string.
        /// </summary>
        private string LanguageValueToCode(LanguageValue aLanguageValue)
        {
            switch(aLanguageValue)
            {
                case LanguageValue.taDutch:
                    return "NL";
                case LanguageValue.taFrench:
                    return "FR";                   
                case LanguageValue.taGerman:
                    return "DE";                   
                case LanguageValue.taEnglish:
                    return "EN";                   
                case LanguageValue.taItalian:
                    return "IT";                   
                case LanguageValue.taSpanish:
                    return "ES";                   
                case LanguageValue.taGreek:
                    return "GR";                   
                case LanguageValue.taDanish:
                    return "DK";                   
                case LanguageValue.taFinnish:
                    return "FI";                   
                case LanguageValue.taSwedish:
                    return "SE";                   
                case LanguageValue.taPortuguese:
                    return "PT";                   
                case LanguageValue.taBulgarian:
                    return "BG";                   
                case LanguageValue.taEstonian:
                    return "EE";                   
                case LanguageValue.taHungarian:
                    return "HU";
                case LanguageValue.taLatvian:
                    return "LV";
                case LanguageValue.taLithuanian:
                    return "LT";                   
                case LanguageValue.taPolish:
                    return "PL";                   
                case LanguageValue.taRumanian:
                    return "RO";                   
                case LanguageValue.taSlovakian:
                    return "SK";                   
                case LanguageValue.taSlovenian:
                    return "SI";                   
                case LanguageValue.taCzech:
                    return "CZ";                   
                case LanguageValue.taMaltese:
                    return "MT";                   
                case LanguageValue.taTurkish:
                    return "TR";
                default:
                    return "";
            }            
        }

        /// <summary>
        /// Upper-cases the code with the invariant culture and compares it against a fixed list.
        /// Several languages accept two spellings; for example, "SV" and "SE" both give taSwedish.
        /// Matching is exact, so "dan" or " nl" with a space is not recognised.
        /// </summary>
        private LanguageValue CodeToLanguageValue(string languageCode)
        {
            languageCode = languageCode.ToUpperInvariant();
            if(languageCode.ToUpper() == "NL")
                return LanguageValue.taDutch;
            if(languageCode.ToUpper() == "FR")
                return LanguageValue.taFrench;
            if(languageCode.ToUpper() == "DE")
                return LanguageValue.taGerman;
            if(languageCode.ToUpper() == "EN")
                return LanguageValue.taEnglish;
            if(languageCode.ToUpper() == "IT")
                return LanguageValue.taItalian;
            if(languageCode.ToUpper() == "ES")
                return LanguageValue.taSpanish;
            if(languageCode.ToUpper() == "GR" || languageCode.ToUpper() == "EL")
                return LanguageValue.taGreek;
            if(languageCode.ToUpper() == "DK" || languageCode.ToUpper() == "DA")
                return LanguageValue.taDanish;
            if (languageCode.ToUpper() == "FI" || languageCode.ToUpper() == "SU")
                return LanguageValue.taFinnish;
            if(languageCode.ToUpper() == "SE" || languageCode.ToUpper() == "SV")
                return LanguageValue.taSwedish;
            if(languageCode.ToUpper() == "PT")
                return LanguageValue.taPortuguese;
            if(languageCode.ToUpper() == "BG")
                return LanguageValue.taBulgarian;
            if(languageCode.ToUpper() == "EE" || languageCode.ToUpper() == "ET")
                return LanguageValue.taEstonian;
            if(languageCode.ToUpper() == "HU")
                return LanguageValue.taHungarian;
            if(languageCode.ToUpper() == "LV")
                return LanguageValue.taLatvian;
            if(languageCode.ToUpper() == "LT")
                return LanguageValue.taLithuanian;
            if(languageCode.ToUpper() == "PL")
                return LanguageValue.taPolish;
            if(languageCode.ToUpper() == "RO")
                return LanguageValue.taRumanian;
            if(languageCode.ToUpper() == "SK")
                return LanguageValue.taSlovakian;
            if(languageCode.ToUpper() == "SI" || languageCode.ToUpper() == "SL")
                return LanguageValue.taSlovenian;
            if(languageCode.ToUpper() == "CZ" || languageCode.ToUpper() == "CS")
                return LanguageValue.taCzech;
            if(languageCode.ToUpper() == "MT")
                return LanguageValue.taMaltese;
            if(languageCode.ToUpper() == "TR")
                return LanguageValue.taTurkish;

            // This fallback catches every unrecognised code, including an empty string, so callers
            // cannot tell it apart from an explicit "EN".
            return LanguageValue.taEnglish;
        }

        /// <summary>
        /// Returns the underlying enum number. LanguageList stores the same number, as text, in its
        /// LanguageIndex column.
        /// </summary>
        public int GetLanguageID()
        {
            return (int)m_LanguageValue;
        }

        /// <summary>
        /// Gives the one-based position of this language among the translation columns of a file
        /// line; FindTransaltion subtracts one to index TranslationItem.Translations. Dutch is
        /// position 1, the column TranslationFile also uses for its Dutch-text keys. For example,
        /// English gives 3, so its text is Translations[2], the fifth tab-separated field after the
        /// two ID fields. The numbers do not follow the case order: Italian is 6, Portuguese 7,
        /// Greek 8 and Finnish 9.
        /// </summary>
        public int GetLanguageFileIndex()
        {
            // Stays 0 for any enum value without a case below.
            int returnValue = 0;
            switch(m_LanguageValue)
            {
                case LanguageValue.taDutch:
                    returnValue = 1;
                    break;
                case LanguageValue.taFrench:
                    returnValue = 2;
                    break;
                case LanguageValue.taEnglish:
                    returnValue = 3;
                    break;
                case LanguageValue.taSpanish:
                    returnValue = 4;
                    break;
                case LanguageValue.taGerman:
                    returnValue = 5;
                    break;
                case LanguageValue.taPortuguese:
                    returnValue = 7;
                    break;
                case LanguageValue.taItalian:
                    returnValue = 6;
                    break;
                case LanguageValue.taFinnish:
                    returnValue = 9;
                    break;
                case LanguageValue.taGreek:
                    returnValue = 8;
                    break;
                case LanguageValue.taDanish:
                    returnValue = 10;
                    break;
                case LanguageValue.taSwedish:
                    returnValue = 11;
                    break;
                case LanguageValue.taBulgarian:
                    returnValue = 12;
                    break;
                case LanguageValue.taEstonian:
                    returnValue = 13;
                    break;
                case LanguageValue.taHungarian:
                    returnValue = 14;
                    break;
                case LanguageValue.taLatvian:
                    returnValue = 15;
                    break;
                case LanguageValue.taLithuanian:
                    returnValue = 16;
                    break;
                case LanguageValue.taPolish:
                    returnValue = 17;
                    break;
                case LanguageValue.taRumanian:
                    returnValue = 18;
                    break;
                case LanguageValue.taSlovakian:
                    returnValue = 19;
                    break;
                case LanguageValue.taSlovenian:
                    returnValue = 20;
                    break;
                case LanguageValue.taCzech:
                    returnValue = 21;
                    break;
                case LanguageValue.taMaltese:
                    returnValue = 22;
                    break;
                case LanguageValue.taTurkish:
                    returnValue = 23;
                    break;
            }
            return returnValue;
        }
    }
}
