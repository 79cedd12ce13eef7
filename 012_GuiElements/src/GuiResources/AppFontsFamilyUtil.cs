using GuiUtils.Debug;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace GuiResources
{
    /// <summary>
    /// Builds icon font families from files in the directory of a registered application; any
    /// failure during construction is swallowed, so callers must check the IsMonochromeFontCreated
    /// and IsColorsFontCreated flags instead of expecting an exception.
    /// </summary>
    public class AppFontsFamilyUtil
    {
        /// <summary>
        /// Создание инстанса класса
        /// </summary>
        /// <param name="appId">Приложение, в папке которого будем искать шрифт</param>
        /// <param name="monochromeFont">Имя файла со шрифтом монохромных иконок</param>
        /// <param name="colorFonts">Имена файлов со шрифтами цветных иконок</param>
        public AppFontsFamilyUtil(string appId, string monochromeFont, ColorFonts colorFonts)
        {
            Create(appId, monochromeFont, colorFonts);
        }

        /// <summary>
        /// Семейство монохромных шрифтов
        /// </summary>
        public FontFamily MonochromeFontFamily { get; private set; }

        /// <summary>
        /// Семейство шрифтов акцентного цвета
        /// </summary>
        public FontFamily AccentFontFamily { get; private set; }

        /// <summary>
        /// Семейство шрифтов первого цвета
        /// </summary>
        public FontFamily Color1FontFamily { get; private set; }

        /// <summary>
        /// Семейство шрифтов второго цвета
        /// </summary>
        public FontFamily Color2FontFamily { get; private set; }

        /// <summary>
        /// Семейство шрифтов третьего цвета
        /// </summary>
        public FontFamily Color3FontFamily { get; private set; }

        /// <summary>
        /// Получить признак создания семейства моно шрифтов
        /// </summary>
        public bool IsMonochromeFontCreated { get; private set; }

        /// <summary>
        /// Получить признак создания семейства цветных шрифтов
        /// </summary>
        public bool IsColorsFontCreated { get; private set; }

        /// <summary>
        /// Проверка шрифтового семейства на корректность пути
        /// </summary>
        /// <param name="fontFamily">Шрифтовое семейство</param>
        /// <returns>Результат</returns>
        public static bool IsValidFontFamilyPath(FontFamily fontFamily)
        {
            // A pack URI counts as valid without any check; a file URI counts only if its local
            // path names an existing directory.
            var result = false;

            if (fontFamily != null && fontFamily.BaseUri != null)
            {
                var uriInfo = fontFamily.BaseUri.OriginalString;

                // Contains rather than StartsWith, so the scheme text anywhere in the original
                // string is accepted.
                if (uriInfo.Contains(UriPack))
                {
                    result = true;
                }
                else if (uriInfo.Contains(UriFile))
                {
                    var directoryInfo = fontFamily.BaseUri.LocalPath;

                    if (string.IsNullOrEmpty(directoryInfo) == false && Directory.Exists(directoryInfo))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Создает моно шрифт
        /// </summary>
        public static FontFamily CreateMonochrome(CommandDescription command)
        {
            // Commands of the "Braverio" application, or commands with no icon font, get null and no
            // font family is built for them.
            if (command.AppId != "Braverio" && String.IsNullOrEmpty(command.IconFont) == false)
            {
                var path = AppPaths.Instance.GetAppPath(command.AppId);

                if (String.IsNullOrEmpty(path) == false)
                {
                    var dir = Path.GetDirectoryName(path);
                    if (String.IsNullOrEmpty(dir) == false)
                    {
                        // For a path such as C:\App\app.exe the font is looked up in C:\App.
                        var family = CreateFontFamily(dir, command.IconFont);
                        return family;
                    }
                }
            }
            return null;
        }
        #region Утилиты

        /// <summary>
        /// Создает FontFamily по директории и файлу
        /// </summary>
        /// <param name="dir">Путь до директории</param>
        /// <param name="font">Шрифт</param>
        /// <returns>Результат</returns>
        private static FontFamily CreateFontFamily(string dir, string font)
        {
            // three slash is important
            return new FontFamily(new Uri(UriFile + dir + @"/"), @"./" + font);
        }
            
        /// <summary>
        /// Color fonts are loaded as a chain: each next family is created only if the previous
        /// one's first family name contains its expected name, so a mismatch leaves the later
        /// families null.
        /// </summary>
        private void Create(string appId, string monochromeFont, ColorFonts colorFonts)
        {
            try
            {
                string appPath = AppPaths.Instance.GetAppPath(appId);
                if (!string.IsNullOrEmpty(appPath))
                {
                    string directoryPath = Path.GetDirectoryName(appPath);

                    //для моно шрифта
                    if (!string.IsNullOrEmpty(monochromeFont))
                    {
                        // The flag is set before the family is created and without checking the
                        // file, so it only means a monochrome font name was supplied.
                        IsMonochromeFontCreated = true;
                        MonochromeFontFamily = CreateFontFamily(directoryPath, monochromeFont);
                    }
                    // блок для цветного шрифта
                    if (colorFonts != null && !string.IsNullOrEmpty(colorFonts.AccentFont) && !string.IsNullOrEmpty(colorFonts.Color1Font) && !string.IsNullOrEmpty(colorFonts.Color2Font) && !string.IsNullOrEmpty(colorFonts.Color3Font))
                    {

                        AccentFontFamily = CreateFontFamily(directoryPath, colorFonts.AccentFont);
                        // FirstOrDefault is called twice here; the null check on the first call
                        // guards the Contains on the second.
                        if (!string.IsNullOrEmpty(AccentFontFamily.FamilyNames.Values.FirstOrDefault()) &&
                            AccentFontFamily.FamilyNames.Values.FirstOrDefault().Contains(AccentFontName))
                        {
                            Color1FontFamily = CreateFontFamily(directoryPath, colorFonts.Color1Font);
                            if (!string.IsNullOrEmpty(Color1FontFamily.FamilyNames.Values.FirstOrDefault()) &&
                                Color1FontFamily.FamilyNames.Values.FirstOrDefault().Contains(Color1FontName))
                            {
                                Color2FontFamily = CreateFontFamily(directoryPath, colorFonts.Color2Font);
                                if (!string.IsNullOrEmpty(Color2FontFamily.FamilyNames.Values.FirstOrDefault()) &&
                                    Color2FontFamily.FamilyNames.Values.FirstOrDefault().Contains(Color2FontName))
                                {
                                    Color3FontFamily = CreateFontFamily(directoryPath, colorFonts.Color3Font);
                                    if (!string.IsNullOrEmpty(Color3FontFamily.FamilyNames.Values.FirstOrDefault()) &&
                                        Color3FontFamily.FamilyNames.Values.FirstOrDefault().Contains(Color3FontName))
                                    {
                                        // Set only when all four families resolved to names
                                        // containing Accent, Color1, Color2 and Color3
                                        // respectively.
                                        IsColorsFontCreated = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
        #endregion
        #region Константы

        /// <summary>
        /// Имя акцентного шрифта
        /// </summary>
        private const string AccentFontName = "Accent";

        /// <summary>
        /// Имя первого шрифта
        /// </summary>
        private const string Color1FontName = "Color1";

        /// <summary>
        /// Имя второго шрифта
        /// </summary>
        private const string Color2FontName = "Color2";

        /// <summary>
        /// Имя третьего шрифта
        /// </summary>
        private const string Color3FontName = "Color3";

        /// <summary>
        /// Адрес файла в файловой системе
        /// </summary>
        private const string UriFile = @"file:///";

        /// <summary>
        /// Адрес подгружаемого в пределах приложения
        /// </summary>
        private const string UriPack = @"pack://";

        #endregion
    }

}
