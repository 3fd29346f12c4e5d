/*
 * Writes a small translation file to the temp folder, then passes it and fixed inputs to
 * Galmelia's translation, language, web-form, conversion, registry and secure-string helpers,
 * printing each call beside its result. The translation calls depend on the file written first,
 * and the registry reads depend on the key created and written just before them. Each other step
 * is a single call on literal input.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Win32;
using Galmelia.Common;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Galmelia.Security;

namespace LibraryExample
{
	/// <summary>
	/// Calls the translation, common and security parts of Galmelia on input it makes and prints
	/// what each call gives.
	/// </summary>
	class Program
	{
		static void Main()
		{
			// A translation file: key, type, then one column per language (Dutch, French, English).
			string fileName = Path.Combine(Path.GetTempPath(), "LibraryExample-translations.txt");
			// Row 200 wraps its cells in double quotes with doubled inner quotes, and the lblTotal
			// row leaves its English cell empty, so the reader meets both quoted and empty cells.
			File.WriteAllLines(fileName, new[] {
				"Strings|174\tString\tNederlands\tNeerlandais\tDutch",
				"Strings|175\tString\tFrans\tFrancais\tFrench",
				"Strings|177\tString\tEngels\tAnglais\tEnglish",
				"Strings|200\tString\t\"Klik \"\"OK\"\" aan\"\t\"Cliquez \"\"OK\"\" ici\"\t\"Click \"\"OK\"\" here\"",
				"Invoice|lblTitle\tLabel\tFactuur\tFacture\tInvoice",
				"Invoice|lblTotal\tLabel\tTotaal bedrag:\tMontant total:\t"
			}, Encoding.Default);
			// The file must exist before this constructor reads it; nothing here deletes it
			// afterwards.
			TranslationFile file = new TranslationFile(fileName);
			Show("GetString(200, French)", file.GetString(200, LanguageValue.taFrench));
			// The file has no Spanish column, so this shows what a lookup gives for a language the
			// file lacks.
			Show("GetString(\"Invoice|lblTitle\", Spanish)", file.GetString("Invoice|lblTitle", LanguageValue.taSpanish));
			// No row has key 999.
			Show("GetString(999, French)", file.GetString(999, LanguageValue.taFrench));
			// The search text differs from the Dutch cell in case and lacks its trailing colon.
			Show("GetStringFromDutchKeyText(\"totaal bedrag\", French)", file.GetStringFromDutchKeyText("totaal bedrag", LanguageValue.taFrench));
			// The matching Dutch cell is stored quoted with doubled quotes, while the search text
			// has none.
			Show("GetStringFromDutchKeyText(\"Klik OK aan\", English)", file.GetStringFromDutchKeyText("Klik OK aan", LanguageValue.taEnglish));

			Language language = new Language("nl-BE");
			Show("new Language(\"nl-BE\")", language.Value + " " + language.ValueCode + ", file column " + language.GetLanguageFileIndex());
			// An unknown code, to show which value it maps to.
			Show("new Language(\"xx\")", new Language("xx").Value.ToString());
			Show("Language French AsText in Dutch", new Language(LanguageValue.taFrench).AsText(file, LanguageValue.taDutch));
			Show("IsoLanguageConverter \"el\"", IsoLanguageConverter.ConvertToGalmeliaLanguage("el").ToString());
			Show("IsoLanguageConverter \"xx\"", IsoLanguageConverter.ConvertToGalmeliaLanguage("xx").ToString());
			StringBuilder list = new StringBuilder();
			// Rows are read through their LanguageName and LanguageIndex columns and joined with
			// spaces.
			foreach (DataRowView row in LanguageList.GetListInOwnLanguage(file, LanguageValue.taEnglish, true, true))
				list.Append(row["LanguageName"]).Append('=').Append(row["LanguageIndex"]).Append(' ');
			Show("LanguageList.GetListInOwnLanguage", list.ToString());

			// A bare Page with two labels, one with an ID and one without, and a list whose items
			// are Dutch texts from the file, so the output can be compared control by control.
			Page page = new Page();
			Label title = new Label { ID = "_lblTitle", Text = "Factuur" };
			Label total = new Label { Text = "Totaal bedrag:" };
			DropDownList languages = new DropDownList();
			languages.Items.Add("Nederlands");
			languages.Items.Add("Frans");
			page.Controls.Add(title);
			page.Controls.Add(total);
			page.Controls.Add(languages);
			// Translate works on the controls already added to the page; "Invoice" is the key
			// prefix of the label rows in the file.
			new WebFormTranslator(page, "Invoice", LanguageValue.taFrench, file).Translate();
			Show("WebFormTranslator French", title.Text + " | " + total.Text + " | " + languages.Items[0].Text + ", " + languages.Items[1].Text);

			Show("ConvertEx.StringToFloat(\"2.5\")", ConvertEx.StringToFloat("2.5").ToString());
			Show("ConvertEx.IsInteger(\"12a\")", ConvertEx.IsInteger("12a").ToString());
			Show("ConvertEx.DoubleToSQLStr(1234.5678, 2)", ConvertEx.DoubleToSQLStr(1234.5678, 2));
			Show("ConvertEx.DateTimeToSQLStr(2024-03-01)", ConvertEx.DateTimeToSQLStr(new DateTime(2024, 3, 1)));
			Show("ConvertEx.ConvertToSQLHarmlessString", ConvertEx.ConvertToSQLHarmlessString("O'Brien; drop table x"));
			Show("ConvertEx.CheckXMLData", ConvertEx.CheckXMLData("<a href='x'>&</a>"));
			Show("ConvertEx.DecodeXMLData", ConvertEx.DecodeXMLData("&lt;b&gt; &amp; &quot;"));
			// A comma-decimal string with a dot as thousands separator, unlike the dot-decimal
			// input of StringToFloat above.
			Show("StringToDouble.ConvertToDouble(\"1.234,56\")", StringToDouble.ConvertToDouble("1.234,56").ToString());
			// A negative base with an odd exponent, whose exact power is -8.
			Show("MathEx.Power(-2, 3)", MathEx.Power(-2, 3).ToString());

			string regPath = @"Software\LibraryExample";
			// Creates the key if it is missing, so the write below has a key to go to; its handle
			// is closed at once.
			Registry.CurrentUser.CreateSubKey(regPath).Close();
			Show("RegUtils.WriteSettingToRegistry", RegUtils.WriteSettingToRegistry(Registry.CurrentUser, regPath, "Server", "localhost").ToString());
			Show("RegUtils.ReadStringRegistrySetting", RegUtils.ReadStringRegistrySetting(Registry.CurrentUser, regPath, "Server", "none"));
			// Port is never written, so this read exercises the default of 7.
			Show("RegUtils.ReadIntegerRegistrySetting (default 7)", RegUtils.ReadIntegerRegistrySetting(Registry.CurrentUser, regPath, "Port", 7).ToString());
			// Removes the key together with the Server value written above.
			Registry.CurrentUser.DeleteSubKeyTree(regPath);

			// For this six-character text the printed Length is 6, followed by the text read back
			// out.
			System.Security.SecureString secret = "s3cret".ToSecureString();
			Show("ToSecureString(\"s3cret\")", "Length " + secret.Length + ", back: " + secret.ToPlainString());
		}

		/// <summary>
		/// Prints one line as "call -&gt; result"; every check in Main goes through here.
		/// </summary>
		static void Show(string call, string result)
		{
			Console.WriteLine(call + " -> " + result);
		}
	}
}
