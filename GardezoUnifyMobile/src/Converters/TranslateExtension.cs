/*
 * XAML markup extension that returns the translation of its Text, which can be written as element
 * content because of the ContentProperty attribute.
 */
using System;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Gardezo.Platform;
using Gardezo.UnifyShared;

namespace Gardezo.UnifyMobile.Converters
{
    [ContentProperty("Text")]
    [Preserve (AllMembers=true)]
    public class TranslateExtension : IMarkupExtension
    {
        public TranslateExtension()
        {
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Unset Text gives an empty string, not a lookup.
            if (Text == null)
                return "";

            return Strings.T(Text);
        }
    }
}
