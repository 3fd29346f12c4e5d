using System;
using System.Text;
using Galmelia.Globalization.Enums;
using System.Reflection;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Caching;


namespace Galmelia.Globalization
{
	/// <summary>
	/// Class that translates all controls of an ASP.NET form to another language
	/// Control-string should be in dutch, and should be translateable through an instance of the
	/// TranslationFile type 
	/// </summary>
	public class WebFormTranslator
	{
		/// <summary>
		/// Form to be translated
		/// </summary>
		Page fForm;

		/// <summary>
		/// Language to translate to
		/// </summary>
		LanguageValue fLanguage;

		/// <summary>
		/// File with the translationstring
		/// </summary>
        TranslationFile fTranslationFile;

        /// <summary>
        /// Prefix for keys of controls whose ID starts with '_': form "Invoice" and ID "_lblTitle"
        /// give key "Invoice|lblTitle".
        /// </summary>
        private string fOldFormName;
		
		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="FormToTranslate"></param>
		/// <param name="Language"></param>
        public WebFormTranslator(Page FormToTranslate, string OldFormName, LanguageValue Language, TranslationFile LanguageFile)
		{
			fForm = FormToTranslate;
			fLanguage = Language;
            fTranslationFile = LanguageFile;
            fOldFormName = OldFormName;
		}

		/// <summary>
		/// Matches on the exact runtime type name, not on inheritance. A subclass with another name
		/// is skipped. "Button" and "Validator" match anywhere in the name, so ImageButton and
		/// RequiredFieldValidator count. "Hyperlink" ignores case, so HyperLink matches.
		/// </summary>
		private bool CheckControlType(Control Control)
		{
			string strTypeControl = Control.GetType().Name;
			
			bool bRet = false;
			if(strTypeControl == "Label") bRet = true;
			if(strTypeControl == "CheckBox") bRet = true;
			if(strTypeControl.IndexOf("Button") >= 0) bRet = true;
			if(strTypeControl.IndexOf("Validator") >= 0) bRet = true;
			if(string.Equals(strTypeControl, "Hyperlink", StringComparison.OrdinalIgnoreCase)) bRet = true;
			if(strTypeControl == "TabPanel") bRet = true;
			if(strTypeControl == "LiteralControl") bRet = true;
			if(strTypeControl == "Literal") bRet = true;

			return bRet;
		}

		/// <summary>
		/// Gets the text property from a Control, if there is one...
		/// </summary>
		/// <param name="control">Control to search through</param>
		/// <returns>Textproperty of the control, or nothing if the control does not have a Text-property</returns>
		private PropertyInfo GetTextProperty(Control control)
		{
			// Text is preferred; HeaderText is only used when the type has no Text property.
			PropertyInfo pi = control.GetType().GetProperty("Text");
			if( pi == null )
				return control.GetType().GetProperty("HeaderText");
			return pi;
		}

		/// <summary>
		/// Method that starts the translation progress
		/// </summary>
		public void Translate()
		{
			// Control strings are already Dutch, so a Dutch target needs no work.
			if(fLanguage == LanguageValue.taDutch)
				return;
			TranslateControl(fForm, fForm);
		}

		
		private void TranslateControl(Control rootControl, Control translateControl)
		{
            

			string strTranslatedValue;

            string strProperty = translateControl.ID;
			
			if(translateControl is ListControl)
				TranslateListControl(translateControl as ListControl);
			else
			{
				PropertyInfo TextProperty = GetTextProperty(translateControl);
				if (TextProperty != null) 
				{
					// The '_' path runs for any control with a text property, whatever its type,
					// and does not check the language.
					if((strProperty != null) && (strProperty[0] == '_'))
					{
						strProperty =  strProperty.Substring(1, strProperty.Length - 1);
                        strTranslatedValue = fTranslationFile.GetString(fOldFormName + "|" + strProperty, fLanguage);
						// Null, "*" and "" all mean there is no translation, and the Dutch text
						// stays.
						if(strTranslatedValue != null && strTranslatedValue != "*" && strTranslatedValue != "")
							TextProperty.SetValue(translateControl, strTranslatedValue, null);
					}
					else if(CheckControlType(translateControl) && fLanguage != LanguageValue.taDutch)
					{
						//Get the value of the property
                        string strControlValue = (string)TextProperty.GetValue(translateControl, null);

                        strControlValue = TranslationFile.CreateKeyFromTranslation(strControlValue);

                        // Empty keys are skipped. So is any key that the lower-case type name of
                        // the root control starts with.
                        if (strControlValue != "" && !rootControl.GetType().Name.ToLower().StartsWith(strControlValue))
                        {
                            strTranslatedValue = fTranslationFile.GetStringFromDutchKeyText(strControlValue, fLanguage);
                            if (strTranslatedValue != null && strTranslatedValue != "*" && strTranslatedValue != "")
                                TextProperty.SetValue(translateControl, strTranslatedValue, null);
                        }
					}
				}
			}
			
			// Children are visited after their parent, so the whole subtree is translated,
			// including the children of list controls.
			for(int I = 0; I < translateControl.Controls.Count; I++)
				TranslateControl(rootControl, translateControl.Controls[I]);
		}

		/// <summary>
		/// Unlike Translate, this does not return early for Dutch.
		/// </summary>
		public void TranslateControl(Control control)
		{
			TranslateControl(control, control);
		}

		private void TranslateListControl(ListControl listControl)
		{
			for(int I = 0; I < listControl.Items.Count; I++)
			{
				ListItem li = listControl.Items[I];
                // List items are looked up by their own text, not by control ID.
                string strTranslatedValue = fTranslationFile.GetStringFromDutchKeyText(li.Text, fLanguage, false);
				if(strTranslatedValue != null && strTranslatedValue != "*" && strTranslatedValue != "")
					li.Text = strTranslatedValue;
			}
		}

        /// <summary>
        /// Method to get the translationfile from the application cache or create a new transaltionfile
        /// </summary>
        /// <param name="ActualCache">Actual Cache - normaly this object</param>
        /// <param name="FileName">Filename but not the path</param>
        /// <param name="OnlyStrings">Only loading strings true/false</param>
        /// <returns>Instance of a TranslationFile</returns>
        public static TranslationFile GetTranslationFileFromCache(Cache ActualCache, string FileName, bool OnlyStrings)
        {
            TranslationFile ActualTranslationFile;
            //Check if it is a standalone client
            if (Convert.ToInt32(ConfigurationManager.AppSettings.Get("Standalone")) == 1)
            {
                ActualTranslationFile = new TranslationFile(FileName, false);
            }
            else
            {
                //Get the actual cache
                int LocationOfDot = FileName.LastIndexOf("\\") + 1;
                // The cache key is the file name without folder or extension:
                // "C:\lang\Invoice.xml" gives "Invoice". Files with the same name in different
                // folders share one entry. FileName must contain a '.' after its last '\', or
                // Substring throws.
                string CacheKey = FileName.Substring(LocationOfDot);
                LocationOfDot = CacheKey.LastIndexOf(".");
                CacheKey = CacheKey.Substring(0, LocationOfDot);

                //Get the object from the cache
                ActualTranslationFile = (TranslationFile)ActualCache.Get(CacheKey);

                //Check if object. is nothing - if nothing then create new instance
                if (ActualTranslationFile == null)
                {
                    ActualTranslationFile = new TranslationFile(FileName, false);
                    // The entry stays until the cache drops it; a later call on a miss loads the
                    // file again.
                    ActualCache.Insert(CacheKey, ActualTranslationFile);
                }
            }

            return ActualTranslationFile;
        }
	}
}
