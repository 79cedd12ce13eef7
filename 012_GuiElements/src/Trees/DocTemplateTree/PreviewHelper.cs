using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GuiElements.Trees.DocTemplateTree
{
    /// <summary>
    /// Preview pictures of the template tree entries.
    /// </summary>
    internal static class PreviewHelper
    {
        /// <summary>
        /// The picture the shell shows for the document file; null when the file is missing or has none.
        /// </summary>
        public static ImageSource GetDocumentPreview(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;

            try
            {
                using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                {
                    if (icon == null)
                        return null;
                    BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A built-in template has no file of its own: its base document exists only inside the host,
        /// so no preview is shown for it.
        /// </summary>
        public static ImageSource GetBaseDocPreview(string baseDocId)
        {
            return null;
        }
    }
}
