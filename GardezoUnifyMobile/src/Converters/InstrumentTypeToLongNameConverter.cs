/*
 * Displays an instrument type as its long name by unboxing the bound enum and delegating to the
 * LongName extension; a null value throws on unboxing.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;
using Gardezo.UnifyShared.Enums;

namespace Gardezo.UnifyMobile.Converters
{
    public class InstrumentTypeToLongNameConverter : IValueConverter
    {
		[Preserve]
		public InstrumentTypeToLongNameConverter()
        {
        }

		[Preserve]
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((InstrumentType)value).LongName();
        }

		[Preserve]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
