/*
 * Maps a two-letter language code, in any letter case, to a LanguageValue by upper-casing it and
 * switching on the result. Several languages accept two codes, such as EL and GR for Greek, DA and
 * DK for Danish, and ET and EE for Estonian. Any code not listed, including an empty string, falls
 * to the default and yields Dutch, so an unknown code is never reported as an error.
 */
using System;
using Galmelia.Globalization.Enums;

namespace Galmelia.Globalization
{
    public class IsoLanguageConverter
    {
        /// <summary>
        /// Static, so callers need no instance; for example "fr" becomes "FR" and returns taFrench,
        /// while "xx" returns taDutch.
        /// </summary>
        public static LanguageValue ConvertToGalmeliaLanguage(string languageCode)
        {
            // languageCode must not be null, since ToUpperInvariant would throw.
            switch(languageCode.ToUpperInvariant())
            {
                    
                // ToUpperInvariant uses culture-independent casing, so a lower-case "nl" reaches
                // this case whatever the current culture is.
                case "NL":
                    return LanguageValue.taDutch;
                    
                case "FR":
                    return LanguageValue.taFrench;
                   
                case "EN":
                    return LanguageValue.taEnglish;
                   
                case "ES":
                    return LanguageValue.taSpanish;
                   
                case "DE":
                    return LanguageValue.taGerman;
                   
                case "PT":
                    return LanguageValue.taPortuguese;
                
                case "IT":
                    return LanguageValue.taItalian;
                   
                case "EL":
                    return LanguageValue.taGreek;
                   
                // GR is accepted as well as EL, so both give Greek.
                case "GR" :
                    return LanguageValue.taGreek;
                
                case "DA":
                    return LanguageValue.taDanish;
                   
                // DK is accepted as well as DA, so both give Danish.
                case "DK":
                    return LanguageValue.taDanish;
                   
                case "FI":
                    return LanguageValue.taFinnish;
                   
                case "SE":
                    return LanguageValue.taSwedish;
                   
                // SV is accepted as well as SE, so both give Swedish.
                case "SV":
                    return LanguageValue.taSwedish;
                   
                case "BG":
                    return LanguageValue.taBulgarian;
                   
                case "ET":
                    return LanguageValue.taEstonian;
                   
                // EE is accepted as well as ET, so both give Estonian.
                case "EE":
                    return LanguageValue.taEstonian;
                   
                case "HU":
                    return LanguageValue.taHungarian;
                   
                case "LV":
                    return LanguageValue.taLatvian;
                   
                case "LT":
                    return LanguageValue.taLithuanian;
                   
                case "PL":
                    return LanguageValue.taPolish;
                   
                case "RO":
                    return LanguageValue.taRumanian;
                   
                case "SK":
                    return LanguageValue.taSlovakian;
                   
                case "SL":
                    return LanguageValue.taSlovenian;
                   
                case "CZ":
                    return LanguageValue.taCzech;
                   
                // CS is accepted as well as CZ, so both give Czech.
                case "CS":
                    return LanguageValue.taCzech;
                    
                case "MT":
                    return LanguageValue.taMaltese;
                   
                case "TR":
                    return LanguageValue.taTurkish;
                    
                // The switch compares whole strings only, so codes with extra text such as "en "
                // or "en-GB" also land here and give Dutch.
                default:
                    return LanguageValue.taDutch;
                    
            }
        }
    }
}
