/*
 * Reports whether a bound collection holds at least one item.
 */
using System;
using System.Collections;
using System.Globalization;

using Xamarin.Forms;

using Gardezo.Platform;

namespace Gardezo.UnifyMobile.Converters
{
    public class HasItemsConverter : IValueConverter
    {
		[Preserve]
		public HasItemsConverter()
        {
        }

		[Preserve]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only ICollection has a Count; null, non-collections and plain IEnumerable sequences
            // all fall through to false, even when they would yield items.
            var items = value as System.Collections.ICollection;

            if (items != null)
            {
                if (items.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
