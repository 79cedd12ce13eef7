using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace GuiUtils.Test
{
    /// <summary>
    /// Input languages a scenario can switch to; written to Test.xml by name.
    /// </summary>
    public enum Language
    {
        Russian,
        English
    }

    public static class LanguageExtentions
    {
        /// <summary>
        /// The installed input language of the language's culture, or the first installed one of
        /// the same two-letter language; null when none is installed.
        /// </summary>
        public static InputLanguage ProvideInputLanguage(this Language lang)
        {
            var culture = new CultureInfo(lang == Language.Russian ? "ru-RU" : "en-US");
            var installed = InputLanguage.InstalledInputLanguages.Cast<InputLanguage>().ToList();
            return installed.FirstOrDefault(l => l.Culture.Name == culture.Name)
                ?? installed.FirstOrDefault(l => l.Culture.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName);
        }
    }
}
