/*
 * Writes a small tab-separated translation file to a temporary path, loads it into a
 * TranslationFile and checks lookups by key and by Dutch text, language code conversions, language
 * names taken from the file, and the translation of Web Forms controls. xUnit builds a new
 * instance for each test, so each test gets its own file, which Dispose deletes.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galmelia.Globalization;
using Galmelia.Globalization.Enums;
using Xunit;

namespace Galmelia.Tests.Library
{
    public class TranslationTests : IDisposable
    {
        readonly string fileName = Path.GetTempFileName();
        readonly TranslationFile file;

        public TranslationTests()
        {
            // key, type, then the Dutch, French and English columns
            File.WriteAllLines(fileName, new[] {
                "Strings|174\tString\tNederlands\tNeerlandais\tDutch",
                "Strings|175\tString\tFrans\tFrancais\tFrench",
                "Strings|200\tString\t\"Klik \"\"OK\"\" aan\"\t\"Cliquez \"\"OK\"\" ici\"\t\"Click \"\"OK\"\" here\"",
                "Invoice|lblTitle\tLabel\tFactuur\tFacture\tInvoice",
                "Invoice|lblTotal\tLabel\tTotaal bedrag:\tMontant total:\tTotal:"
            }, Encoding.Default);
            file = new TranslationFile(fileName);
        }

        public void Dispose()
        {
            File.Delete(fileName);
        }

        [Fact]
        public void TextIsFoundByIdAndByDutchText()
        {
            // The numeric id 200 reaches the row Strings|200; the outer quotes are removed and
            // doubled quotes collapse to one.
            Assert.Equal("Cliquez \"OK\" ici", file.GetString(200, LanguageValue.taFrench));
            // There is no Spanish column, and the English text comes back.
            Assert.Equal("Invoice", file.GetString("Invoice|lblTitle", LanguageValue.taSpanish));
            // The Dutch text matches without its trailing colon.
            Assert.Equal("Montant total:", file.GetStringFromDutchKeyText("Totaal bedrag", LanguageValue.taFrench));
            // The Dutch text matches without its quotes, and this lookup returns them encoded as
            // &#34;, unlike GetString.
            Assert.Equal("Click &#34;OK&#34; here", file.GetStringFromDutchKeyText("Klik OK aan", LanguageValue.taEnglish));
        }

        [Fact]
        public void MissingKeyGivesEmptyTextAndDutchIsReturnedAsGiven()
        {
            Assert.Equal("", file.GetString(999, LanguageValue.taFrench));
            Assert.Equal("", file.GetString("Invoice|lblNone", LanguageValue.taFrench));
            Assert.Equal("", file.GetStringFromDutchKeyText("Onbekend", LanguageValue.taFrench));
            // For Dutch the given text comes back unchanged even though no row holds it.
            Assert.Equal("Onbekend", file.GetStringFromDutchKeyText("Onbekend", LanguageValue.taDutch));
        }

        [Fact]
        public void LanguagesConvertCodesAndAreNamedFromTheFile()
        {
            // The region part does not matter: nl-BE gives Dutch.
            Assert.Equal(LanguageValue.taDutch, new Language("nl-BE").Value);
            Assert.Equal(LanguageValue.taGreek, new Language(new Language(LanguageValue.taGreek).ValueCode).Value);
            Assert.Equal(LanguageValue.taGreek, IsoLanguageConverter.ConvertToGalmeliaLanguage("el"));
            Assert.Equal(LanguageValue.taSwedish, IsoLanguageConverter.ConvertToGalmeliaLanguage("sv"));
            Assert.Equal(LanguageValue.taCzech, IsoLanguageConverter.ConvertToGalmeliaLanguage("cs"));
            Assert.Equal(new[] { LanguageValue.taDanish, LanguageValue.taGreek, LanguageValue.taSwedish, LanguageValue.taEstonian, LanguageValue.taSlovenian, LanguageValue.taCzech },
                new[] { "da-DK", "el-GR", "sv-SE", "et-EE", "sl-SI", "cs-CZ" }.Select(code => new Language(code).Value).ToArray());
            // The name comes from the Dutch column of row Strings|175.
            Assert.Equal("Frans", new Language(LanguageValue.taFrench).AsText(file, LanguageValue.taDutch));
            // Each language is named in its own language: the French row, whose LanguageIndex is
            // the text "1", takes the French column of row Strings|175.
            DataRowView french = ((DataView)LanguageList.GetListInOwnLanguage(file, LanguageValue.taEnglish, true, true))
                .Cast<DataRowView>().Single(row => (string)row["LanguageIndex"] == "1");
            Assert.Equal("Francais", french["LanguageName"]);
        }

        [Fact]
        public void UnknownLanguageCodeFallsBack()
        {
            // The two converters fall back differently: Language to English, IsoLanguageConverter
            // to Dutch.
            Assert.Equal(LanguageValue.taEnglish, new Language("xx").Value);
            Assert.Equal(LanguageValue.taDutch, IsoLanguageConverter.ConvertToGalmeliaLanguage("xx"));
        }

        [Fact]
        public void WebFormTranslatorTranslatesThePageControls()
        {
            Page page = new Page();
            Label title = new Label { ID = "_lblTitle", Text = "Factuur" };
            Label total = new Label { Text = "Totaal bedrag:" };
            Label unknown = new Label { Text = "Onbekend" };
            DropDownList list = new DropDownList();
            list.Items.Add("Frans");
            page.Controls.Add(title);
            page.Controls.Add(total);
            page.Controls.Add(unknown);
            page.Controls.Add(list);

            // The ID _lblTitle reaches the row Invoice|lblTitle under the form name Invoice; the
            // label without an ID and the list item are matched by their Dutch text.
            new WebFormTranslator(page, "Invoice", LanguageValue.taFrench, file).Translate();

            Assert.Equal("Facture", title.Text);
            Assert.Equal("Montant total:", total.Text);
            // Text with no row stays as it is, whereas GetStringFromDutchKeyText gives an empty
            // string.
            Assert.Equal("Onbekend", unknown.Text);
            Assert.Equal("Francais", list.Items[0].Text);
        }
    }
}
