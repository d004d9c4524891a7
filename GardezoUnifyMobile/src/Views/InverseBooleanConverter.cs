/*
 * Negates a boolean for bindings in both directions; Default holds one shared instance to reuse.
 */
using System;
using System.Globalization;
using Gardezo.Platform;
using Xamarin.Forms;

namespace Gardezo.UnifyMobile.Views
{
    /// <summary>
    /// True for false and false for true, both ways.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class InverseBooleanConverter : IValueConverter
    {
        public static InverseBooleanConverter Default { get; } = new InverseBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes directly to bool, so a null or non-bool value throws instead of converting;
            // ConvertBack does the same.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
