/*
 * Turns a bound base64 string into an ImageSource; null yields no image, and converting back
 * throws.
 */
using System;
using System.IO;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared.Data;

namespace Gardezo.UnifyMobile.Converters
{
    public class Base64ToImageSourceConverter : IValueConverter
    {
        [Preserve]
        public Base64ToImageSourceConverter()
        {
        }

        [Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource image = null;

            if (value != null)
            {
                // A non-string value throws at this cast.
                var data = Base64File.Decode((string)value).Data;

                // Each factory call wraps the same decoded bytes in a new stream, so the source
                // can be read more than once.
                image = ImageSource.FromStream(() => new MemoryStream(data));
            }

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
