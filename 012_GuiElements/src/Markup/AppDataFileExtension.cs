/*
 * A XAML markup extension that resolves a file name against the current user's roaming
 * application-data folder and hands the result to the markup as a Uri. If the absolute path cannot
 * be built, it logs the error and falls back to a relative Uri.
 */
namespace GuiElements.Markup
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Markup;
    using GuiUtils.Debug;

    class AppDataFileExtension : MarkupExtension
    {
        private string FileName
        {
            get;
            set;
        }

        public AppDataFileExtension(string fileName)
        {
            FileName = fileName;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (FileName == null)
            {
                // This check sits outside the try block, so a missing argument reaches the XAML
                // loader as an exception instead of being replaced by a fallback Uri.
                throw new ArgumentException("[ERROR]: Нет аргумента FileName!");
            }

            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Path.Combine returns FileName unchanged when it is already rooted, so an
                // absolute name bypasses the folder.
                return new Uri(Path.Combine(appData, FileName));
            }
            catch (Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Не удалось сформировать полный путь к файлу!");
                // The unresolved name is used as a relative Uri, so the markup still receives a
                // value.
                return new Uri(FileName, UriKind.Relative);
            }
        }
    }
}
