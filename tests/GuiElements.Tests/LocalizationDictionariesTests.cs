using System;
using System.IO;
using GuiElements.Localization.Provider;
using Xunit;

namespace GuiElements.Tests
{
    public class LocalizationDictionariesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ge-loc-" + Guid.NewGuid().ToString("N"));

        public LocalizationDictionariesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Dic(string name, params string[] lines)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void Strings_are_translated_per_application_of_the_active_culture()
        {
            var culture = new CultureDictionaryPaths("en");
            culture.Add("Braverio", Dic("Braverio_en.dic", "\"Открыть\" = \"Open\""));
            culture.Add("Addon", Dic("Addon_en.dic", "\"Открыть\" = \"Open model\""));
            var dictionaries = new StrDictionaries();

            dictionaries.Fill(culture);

            Assert.Equal("Open", dictionaries.GetLocalizedString("Открыть", "Braverio"));
            Assert.Equal("Open model", dictionaries.GetLocalizedString("Открыть", "Addon"));
            Assert.Equal("Открыть", dictionaries.GetLocalizedString("Открыть", "Unknown"));
            Assert.Equal("Закрыть", dictionaries.GetLocalizedString("Закрыть", "Braverio"));

            dictionaries.RemoveDictionary("Addon");
            Assert.Equal("Открыть", dictionaries.GetLocalizedString("Открыть", "Addon"));
        }

        [Fact]
        public void Dictionary_lines_are_unescaped_and_the_first_translation_wins()
        {
            var culture = new CultureDictionaryPaths("en");
            culture.Add("Braverio", Dic("a_en.dic",
                "\"Строка\\nдва\" = \"Line\\ntwo\"",
                "\"Кавычки\" = \"Say \\\"hi\\\" a\\=b c\\\\d\"",
                "\"Строка\\nдва\" = \"Repeated\"",
                "not a dictionary line"));
            culture.Add("Braverio", Dic("b_en.dic", "\"Кавычки\" = \"Later file\"", "\"Новое\" = \"New\""));
            var dictionaries = new StrDictionaries();

            dictionaries.Fill(culture, "Braverio");

            Assert.Equal("Line" + Environment.NewLine + "two", dictionaries.GetLocalizedString("Строка" + Environment.NewLine + "два", "Braverio"));
            Assert.Equal("Say \"hi\" a=b c\\d", dictionaries.GetLocalizedString("Кавычки", "Braverio"));
            Assert.Equal("New", dictionaries.GetLocalizedString("Новое", "Braverio"));
            Assert.Equal("not a dictionary line", dictionaries.GetLocalizedString("not a dictionary line", "Braverio"));
        }
    }
}
