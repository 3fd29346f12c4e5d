/*
 * Builds bindable lists of languages and returns them as a DataView. Each row holds a display name
 * and the enum number as a string. GetList names every language in one chosen language.
 * GetListInOwnLanguage names each language in itself, can restrict the list to a fixed set and can
 * sort it by name. Both read the names through Language.AsText, so they need a loaded
 * TranslationFile.
 */
using System;
using System.Collections;
using System.Data;

using Galmelia.Globalization.Enums;

namespace Galmelia.Globalization
{
	public class LanguageList
	{

		public LanguageList()
		{
		}

		/// <summary>
		/// Every enum value gets a row, even one whose AsText result is empty. CurrentLanguage is
		/// the language in which all names are written.
		/// </summary>
		public static ICollection GetList(TranslationFile file, LanguageValue CurrentLanguage)
		{
			DataTable dtLanguageList = new DataTable();
			dtLanguageList.Columns.Add(new DataColumn("LanguageName", typeof(string)));
			dtLanguageList.Columns.Add(new DataColumn("LanguageIndex", typeof(string)));

			DataRow dr;
			Language aLanguage;
			foreach(LanguageValue actLanguage in Enum.GetValues(typeof(LanguageValue)))
			{
				dr = dtLanguageList.NewRow();

				aLanguage = new Language(actLanguage);
                dr[0] = aLanguage.AsText(file, CurrentLanguage);
				// The number is stored as text to match the string-typed LanguageIndex column. It
				// equals Language.GetLanguageID for the same value.
				dr[1] = Convert.ToString((int)actLanguage);
				dtLanguageList.Rows.Add(dr);
			}

			DataView dvLanguageList = new DataView(dtLanguageList);
            
			return dvLanguageList;
		}

		public static ICollection GetListInOwnLanguage(TranslationFile File, LanguageValue CurrentLanguage, bool RestrictToProgramLanguages, bool Sorted)
		{   
			DataTable dtLanguageList = new DataTable();
			dtLanguageList.Columns.Add(new DataColumn("LanguageName", typeof(string)));
			dtLanguageList.Columns.Add(new DataColumn("LanguageIndex", typeof(string)));

			DataRow dr;
			Language aLanguage;
			foreach(LanguageValue actLanguage in Enum.GetValues(typeof(LanguageValue)))
			{
				dr = dtLanguageList.NewRow();

                bool bShowLanguage = true;
                
                // With the restriction on, only the thirteen languages listed below get a row; all
                // others are skipped.
                if (RestrictToProgramLanguages == true)
                {
                    bShowLanguage = actLanguage == LanguageValue.taDutch 
                        || actLanguage == LanguageValue.taFrench 
                        || actLanguage == LanguageValue.taEnglish
                        || actLanguage == LanguageValue.taSpanish
                        || actLanguage == LanguageValue.taGerman
                        || actLanguage == LanguageValue.taPortuguese
                        || actLanguage == LanguageValue.taItalian
                        || actLanguage == LanguageValue.taDanish
                        || actLanguage == LanguageValue.taFinnish
                        || actLanguage == LanguageValue.taSwedish
                        || actLanguage == LanguageValue.taLatvian
                        || actLanguage == LanguageValue.taPolish
                        || actLanguage == LanguageValue.taHungarian;
                                    
                }

                if (bShowLanguage == true)
                {
                    aLanguage = new Language(actLanguage);
                    string langTxt = aLanguage.AsText(File, actLanguage);
                    // A name that is null or shorter than three characters counts as unusable. The
                    // lookup is then retried in CurrentLanguage and, failing that, in English.
                    if (langTxt == null || langTxt.Length < 3)
                    {
                        // Not supported by translation file
                        langTxt = aLanguage.AsText(File, CurrentLanguage);
                        if (langTxt == null || langTxt.Length < 3)
                        {
                            langTxt = aLanguage.AsText(File, LanguageValue.taEnglish);
                        }
                    }
                    dr["LanguageName"] = langTxt;
                    dr["LanguageIndex"] = Convert.ToString((int)actLanguage);
                    dtLanguageList.Rows.Add(dr);
                }
			}

			DataView dvLanguageList = new DataView(dtLanguageList);

			if(Sorted)
			{
				// Sorts ascending by the displayed name instead of the enum number. Without this,
				// rows stay in enum order.
				dvLanguageList.Sort = "LanguageName";
			}

			return dvLanguageList;
		}
	}
}
