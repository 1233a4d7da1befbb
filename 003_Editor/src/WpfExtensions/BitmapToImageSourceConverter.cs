/*
 * Converts a System.Drawing Bitmap into a WPF image by encoding it as PNG in memory; any other
 * value yields null, and converting back throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Jalmenex.STEditor.WpfExtensions
{
	public sealed class BitmapToImageSourceConverter : IValueConverter
	{
        public static BitmapToImageSourceConverter Instance { get; } = new BitmapToImageSourceConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is Bitmap bitmap))
			{
				return null;
			}

			var img = new BitmapImage();
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				stream.Position = 0;
				img.BeginInit();
				img.StreamSource = stream;
				// OnLoad reads the pixels during EndInit, so the stream can be disposed
				// afterwards; Freeze makes the image read-only and usable from other threads.
				img.CacheOption = BitmapCacheOption.OnLoad;
				img.EndInit();
				img.Freeze();
				return img;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
