/*
 * Loads a tab-separated translation file into memory once, in the constructor, and answers lookups
 * by string ID or by Dutch source text. Each usable line becomes a TranslationItem with two ID
 * fields and up to 28 translation columns. The item is filed by ID in one of two tables, and also
 * under a normalised form of its first (Dutch) column. Both GetString and
 * GetStringFromDutchKeyText end in FindTransaltion, which picks the column through
 * Language.GetLanguageFileIndex. The tables are written only while loading.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Collections;
using System.Web;

using Galmelia.Globalization.Enums;

namespace Galmelia.Globalization
{
    public class TranslationFile
    {
        #region Constants
         /// <summary>
         /// Caps the parts per line. The last part keeps any further tabs, and two parts go to the
         /// IDs, so at most 28 translations are read.
         /// </summary>
         const int cMaxLanguages = 30;
        #endregion

        private readonly string m_FileName;
        private readonly bool m_OnlyStrings;
        private readonly Hashtable m_TranslationItemsStrings = new Hashtable();
        private readonly Hashtable m_TranslationItemsOther = new Hashtable();
        private readonly Hashtable m_TranslationItemsDutchKey = new Hashtable();

        public TranslationFile(String FileName, bool OnlyStrings)
        {
            m_FileName = FileName;
            m_OnlyStrings = OnlyStrings;
            LoadFile();
        }

        public TranslationFile(String FileName)
        {
            m_FileName = FileName;
            m_OnlyStrings = false;
            LoadFile();
        }

        public String GetFileName()
        {
            return m_FileName;
        }

        /// <summary>
        /// Builds a lookup key by deleting every character in the set (spaces, punctuation, digits,
        /// brackets, quotes, tabs, newlines and ë) and lower-casing the rest with the current
        /// culture. For example, "Naam: (2x)" becomes "naamx". Null, empty or all-removed text
        /// gives an empty string.
        /// </summary>
        public static string CreateKeyFromTranslation(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                int result;
                result = text.IndexOfAny(" ,.:><;!?-/\\%ë\t\n'\"0123456789()".ToCharArray());
                while (result != -1)
                {
                    text = text.Remove(text.IndexOfAny(" ,.:><;!?-/\\%ë\t\n'\"0123456789()".ToCharArray()), 1);
                    result = text.IndexOfAny(" ,.:><;!?-/\\%ë\t\n'\"0123456789()".ToCharArray());
                }
                return text.ToLower();
            }
            return string.Empty;

        }

        /// <summary>
        /// Loads a language file in memory.
        /// </summary>
        private void LoadFile()
        {
            // Encoding.Default applies unless the file starts with a byte order mark, which the
            // third argument lets the reader detect.
            using (var reader = new StreamReader(m_FileName, System.Text.Encoding.Default, true))
            {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var splitted = line.Split("\t".ToCharArray(), cMaxLanguages);
                // Lines with fewer than three fields, such as blank lines, are skipped.
                if (splitted.Length > 2)
                {
                    var transItem = new TranslationItem();
                    for (int counter = 1; counter <= splitted.Length; counter++)
                    {
                        switch (counter)
                        {
                            case 1:
                                transItem.ID1 = splitted[counter - 1];
                                break;
                            case 2:
                                transItem.ID2 = splitted[counter - 1];
                                break;
                            default:
                                string aText = splitted[counter - 1];
                                // A field is unwrapped only when it contains a doubled quote: the
                                // outer characters are dropped and each "" becomes ", so "say
                                // ""hi""" becomes say "hi". Other fields, quoted or not, are kept
                                // as they are.
                                if (aText.Length > 2 && aText.IndexOf("\"\"") >= 0)
                                {
                                    aText = aText.Substring(1, aText.Length - 1);
                                    aText = aText.Substring(0, aText.Length - 1);
                                    aText = aText.Replace("\"\"", "\"");
                                }
                                transItem.Translations[counter - 3] = aText;
                                break;
                        }
                    }

                    // Rows with an empty second field are dropped. For a duplicate ID or Dutch key
                    // the first row read wins. The Dutch-key entry is added even when OnlyStrings
                    // or a duplicate ID kept the row out of the ID tables.
                    if (transItem.ID2 != "")
                    {
                        if (transItem.ID2 == "String")
                        {
                            if (!m_TranslationItemsStrings.ContainsKey(transItem.ID1))
                            {
                                m_TranslationItemsStrings.Add(transItem.ID1, transItem);
                            }
                        }
                        else
                        {
                            if (!m_OnlyStrings && !m_TranslationItemsOther.ContainsKey(transItem.ID1))
                            {
                                m_TranslationItemsOther.Add(transItem.ID1, transItem);
                            }
                        }
                        string translationKey = CreateKeyFromTranslation(transItem.Translations[0]);
                        if (!m_TranslationItemsDutchKey.ContainsKey(translationKey))
                        {
                            m_TranslationItemsDutchKey.Add(translationKey, transItem);
                        }
                    }
                }
            }
            }
        }

        /// <summary>
        /// Reads the column for the requested language. If that column is null or empty, it reads
        /// the English column instead, which may itself be null. A missing item gives an empty
        /// string.
        /// </summary>
        private string FindTransaltion(TranslationItem Item, LanguageValue Language)
        {
            string retItemText;
            if (Item != null)
            {

                var currentLanguage = new Language(Language);

                retItemText = Item.Translations[currentLanguage.GetLanguageFileIndex() - 1];
                if (string.IsNullOrEmpty(retItemText))
                {
                    retItemText = Item.Translations[new Language(LanguageValue.taEnglish).GetLanguageFileIndex() - 1];
                }
            }
            else // error, not found...!
            {
                retItemText = string.Empty;
            }

            return retItemText;
        }

        /// <summary>
        /// Looks for a line in the translation by its StringID.
        /// </summary>
        /// <param name="StringIndex">The ID of the string that was requested.</param>
        /// <param name="Language">The language in which the line was requested.</param>
        /// <returns>The requested and translated string.</returns>
        public string GetString(int StringIndex, LanguageValue Language)
        {
            return GetString("Strings|" + StringIndex.ToString(), Language);
        }

        public string GetString(string ID, LanguageValue Language)
        {
            TranslationItem transItem;
            // IDs built by the int overload start with "Strings|" and are looked up among rows
            // whose second field was "String". All other IDs are looked up among the remaining
            // rows. An unknown ID gives null from the Hashtable, which FindTransaltion turns into
            // an empty string.
            if (ID.IndexOf("Strings|") == 0)
            {
                transItem = (TranslationItem)m_TranslationItemsStrings[ID];
            }
            else
            {
                transItem = (TranslationItem)m_TranslationItemsOther[ID];
            }

            return FindTransaltion(transItem, Language);

        }

        public string GetStringFromDutchKeyText(string DutchText, LanguageValue Language)
        {
            return GetStringFromDutchKeyText(DutchText, Language, true);
        }

        /// <summary>
        /// HTML encoding, when requested, runs before URL encoding, so the entities themselves end
        /// up percent-encoded.
        /// </summary>
        public string GetStringFromDutchKeyText(string DutchText, LanguageValue Language, bool HtmlEncode, bool UrlEncode)
        {
            string returnValue = GetStringFromDutchKeyText(DutchText, Language, HtmlEncode);
            if (UrlEncode)
            {
                returnValue = HttpUtility.UrlEncode(returnValue, System.Text.Encoding.UTF8);
            }
            return returnValue;
        }

        /// <summary>
        /// Dutch requests return the input without any lookup. Otherwise the text is normalised and
        /// matched against the first column of the loaded rows, so "Naam:" and "naam" find the same
        /// row. Text whose key is empty is returned as given, and text with no matching row gives
        /// an empty string.
        /// </summary>
        public string GetStringFromDutchKeyText(string DutchText, LanguageValue Language, bool HtmlEncode)
        {
            string returnValue;
            if (Language != LanguageValue.taDutch)
            {
                string key = CreateKeyFromTranslation(DutchText);
                if (key != string.Empty)
                {
                    var transItem = (TranslationItem)m_TranslationItemsDutchKey[key];
                    returnValue = FindTransaltion(transItem, Language);
                }
                else
                {
                    returnValue = DutchText;
                }
            }
            else
            {
                returnValue = DutchText;
            }

            if (HtmlEncode && !string.IsNullOrEmpty(returnValue))
            {
                // Ampersands are replaced first so that the entities added for the quotes are not
                // encoded a second time.
                returnValue = returnValue.Replace("&", "&#38;");
                returnValue = returnValue.Replace("'", "&#39;");
                returnValue = returnValue.Replace("\"", "&#34;");
            }

            return returnValue;
        }

        /// <summary>
        /// Translations has a fixed 30 slots. Slot i holds field i + 3 of the line, and slots past
        /// a line's last field stay null.
        /// </summary>
        private class TranslationItem
        {
            public string ID1;
            public string ID2;
            public string[] Translations = new string[30];
        }

		
	} // class
} // namespace
