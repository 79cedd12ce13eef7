/*
 * Builds the font families for an application's icon glyphs from font files in that application's
 * install folder. The constructor resolves the folder through AppPaths and creates an optional
 * monochrome font. It also creates a set of four color-layer fonts, which counts as complete only
 * when each loaded family's name contains its expected layer marker. The static helpers create a
 * single monochrome family on demand and check whether a family's base URI points at something
 * usable.
 */
namespace GuiElements.Utils
{
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using GuiResources;
    using GuiUtils.Debug;

    /// <summary>
    /// Класс предоставляет информацию о шрифтах, которые в макросе приложения могут быть
    /// двух видов, моноширинный шрифт, или цветной шрифт.
    /// </summary>
    public class AppFontsFamilyUtil
    {
        #region Properties
        public FontFamily MonochromeFontFamily { get; private set; }

        public FontFamily AccentFontFamily { get; private set; }

        public FontFamily Color1FontFamily { get; private set; }

        public FontFamily Color2FontFamily { get; private set; }

        public FontFamily Color3FontFamily { get; private set; }

        public bool IsMonochromeFontCreated { get; private set; }

        public bool IsColorsFontCreated { get; private set; }

        #endregion

        /// <summary>
        /// Creation happens entirely in the constructor, so the family properties and flags are
        /// fixed once the instance exists.
        /// </summary>
        public AppFontsFamilyUtil(string appId, string monochromeFont, ColorFonts colorFonts = null)
        {
            Create(appId, monochromeFont, colorFonts);
        }

        #region Public Methods

        public static bool IsValidFontFamilyPath(FontFamily fontFamily)
        {
            bool isOk = false;
            const string uriFile = "file:///";
            const string uriPack = "pack://";

            // The method returns false for a null family or one without a base URI.
            if (fontFamily != null && fontFamily.BaseUri != null)
            {
                string uri = fontFamily.BaseUri.OriginalString;

                // Pack URIs are accepted without any existence check, and the test is a substring
                // match, not a prefix match.
                if (uri.Contains(uriPack))
                {
                    isOk = true;
                }
                else if (uri.Contains(uriFile))
                {
                    string path = fontFamily.BaseUri.LocalPath;

                    if (!string.IsNullOrEmpty(path))
                    {
                        if (Directory.Exists(path))
                        {
                            isOk = true;
                        }
                    }
                }
            }

            return isOk;
        }

        public static FontFamily CreateMonochrome(CommandDescription command)
        {
            if (command != null)
            {
                // A null command yields null.
                return CreateMonochrome(command.AppId, command.IconFont);
            }

            return null;
        }

        public static FontFamily CreateMonochrome(string appId, string font)
        {
            if (!string.IsNullOrEmpty(appId))
            {

                // This one app id is served from the application-wide GlyphDefaultFont resource,
                // and the font argument is ignored.
                if (appId == "Braverio")
                {
                    return (FontFamily)Application.Current.Resources["GlyphDefaultFont"];
                }

                if (!string.IsNullOrEmpty(font))
                {
                    // The method returns null unless the app id, the font name, the app path and
                    // its directory are all non-empty.
                    string appPath = AppPaths.Instance.GetAppPath(appId);

                    if (!string.IsNullOrEmpty(appPath))
                    {
                        string appDirPath = Path.GetDirectoryName(appPath);

                        if (!string.IsNullOrEmpty(appDirPath))
                        {
                            return CreateFontFamily(appDirPath, font);
                        }
                    }
                }
            }
                return null;
        }
        #endregion


        #region Private Methods
        private static FontFamily CreateFontFamily(string dir, string font)
        {
            return new FontFamily(new System.Uri("file:///" + dir + "/"), "./" + font);
        }

        private void Create(string appId, string monochromeFont, ColorFonts colorFonts)
        {
            const string AccentFontName = "Accent";
            const string Color1FontName = "Color1";
            const string Color2FontName = "Color2";
            const string Color3FontName = "Color3";

            try
            {
                // An app id that AppPaths cannot resolve leaves every family null and both flags
                // false.
                string appPath = AppPaths.Instance.GetAppPath(appId);

                if(!string.IsNullOrEmpty(appPath))
                {
                    string dir = Path.GetDirectoryName(appPath);

                    if(!string.IsNullOrEmpty(monochromeFont))
                    {
                        // The flag is set whenever a name is given and the app path resolved. It
                        // does not depend on the file's contents.
                        IsMonochromeFontCreated = true;
                        MonochromeFontFamily = CreateFontFamily(dir, monochromeFont);
                    }

                    // Color fonts are considered only when all four names are given. A missing
                    // name skips the whole set.
                    if(colorFonts != null &&
                        !string.IsNullOrEmpty(colorFonts.AccentFont) &&
                        !string.IsNullOrEmpty(colorFonts.Color1Font) &&
                        !string.IsNullOrEmpty(colorFonts.Color2Font) &&
                        !string.IsNullOrEmpty(colorFonts.Color3Font))
                    {
                        // здесь необходимо проверять имена семейств
                        // подробнее: http://icomoon.io/app/#/help/fonts/illegalchars/detailed
                        AccentFontFamily = CreateFontFamily(dir, colorFonts.AccentFont);

                        // Each layer is checked by whether its first family name contains the
                        // layer marker, and the next layer is loaded only after the previous one
                        // passes. A failure at any step leaves the later families null.
                        var f1 =AccentFontFamily.FamilyNames.Values.FirstOrDefault();
                        if (!string.IsNullOrEmpty(f1) &&
                            f1.Contains(AccentFontName))
                        {
                            Color1FontFamily = CreateFontFamily(dir, colorFonts.Color1Font);

                            var f2 = Color1FontFamily.FamilyNames.Values.FirstOrDefault();
                            if (!string.IsNullOrEmpty(f2) &&
                                f2.Contains(Color1FontName))
                            {
                                Color2FontFamily = CreateFontFamily(dir, colorFonts.Color2Font);

                                var f3 = Color2FontFamily.FamilyNames.Values.FirstOrDefault();
                                if (!string.IsNullOrEmpty(f3) &&
                                    f3.Contains(Color2FontName))
                                {
                                    Color3FontFamily = CreateFontFamily(dir, colorFonts.Color3Font);

                                    var f4 = Color3FontFamily.FamilyNames.Values.FirstOrDefault();
                                    if (!string.IsNullOrEmpty(f4) &&
                                        f4.Contains(Color3FontName))
                                    {
                                        // The flag is true only when all four layers loaded with
                                        // matching family names.
                                        IsColorsFontCreated = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
    }
}
