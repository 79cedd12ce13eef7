/*
 * Turns a GDI+ Bitmap into a WPF BitmapImage for one-way bindings by encoding it as BMP into
 * memory and letting the WPF decoder read it back; a null value passes through as null.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Конвертер Bitmap в BitmapImage
    /// </summary>
    public class BitmapToImageConverter : IValueConverter
    {
        /// <summary>
        /// Конвертирует
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return value;
            Bitmap src = value as Bitmap;
            MemoryStream ms = new MemoryStream();
            src.Save(ms, ImageFormat.Bmp);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Saving leaves the stream positioned at its end, so this Seek must run before the
            // stream is given to the image, or the decoder would find no bytes to read.
            ms.Seek(0, SeekOrigin.Begin);
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Обратное преобразование не поддерживается
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
