using System;
using Gardezo.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardezo.UnifyMobile.Views.Controls
{
    /// <summary>
    /// {ctl:Icon Symbol=…}: the image of an icon glyph, for toolbar items.
    /// </summary>
    [ContentProperty(nameof(Symbol))]
    [Preserve(AllMembers = true)]
    public class IconExtension : IMarkupExtension<ImageSource>
    {
        public string Symbol { get; set; }

        /// <summary>
        /// Space kept around the glyph by the platform's toolbar.
        /// </summary>
        public Thickness Margin { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return new FontImageSource { Glyph = Symbol };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
