/*
 * Converts enum values to their names and parses names back into the binding's target enum type.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class EnumStringConverter : IValueConverter
    {
		[Preserve]
		public EnumStringConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }

		[Preserve]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing is case-sensitive; an unknown name or a non-string value throws.
            return Enum.Parse(targetType, value as string);
        }
    }
}
